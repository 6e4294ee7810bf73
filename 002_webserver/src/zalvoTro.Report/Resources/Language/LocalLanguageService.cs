/*
 * Loads a JSON language file through AppHelper.GetFile and answers text lookups from its root
 * object. The file name comes from languagePrefix unless a caller passes one. The first
 * InitializeAndLoad overload also sets AppHelper, and it loads i18n/en-lang.json when the first
 * text is empty or not an object. Until a load succeeds, Get returns null and TranslateAsync
 * returns the keys themselves.
 */
using zalvoTro.Report.Resources.Helper;
using Microsoft.AspNetCore.Components;
using Plugin.Shared;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace zalvoTro.Report.Resources.Language
{
        public class LocalLanguageService
        {
            public string languagePrefix = "en";
            /// <summary>
            /// Holds a clone of the root object, read only while _hasMessages is true, because
            /// TryGetProperty on a default JsonElement throws.
            /// </summary>
            private JsonElement _messages;
            private bool _hasMessages;

            /// <summary>
            /// Stays null after the parameterless constructor, so the second InitializeAndLoad
            /// overload throws until the first overload or the other constructor sets it.
            /// </summary>
            private AppHelper? AppHelper;

            public LocalLanguageService()
            {
            }

            public LocalLanguageService(AppHelper appHelper)
            {
                AppHelper = appHelper;
            }

            public async Task InitializeAndLoad(IAppPluginService appPluginService, AppHelper appHelper, string? fileName = null)
            {
                AppHelper = appHelper ?? throw new ArgumentNullException(nameof(appHelper));
                try
                {
                    var targetFileName = string.IsNullOrEmpty(fileName) ? GetLanguageFileName() : fileName;
                    var json = await AppHelper.GetFile(appPluginService, targetFileName);
                    LoadLanguage(json);

                    // Nếu không load được -> fallback về ngôn ngữ mặc định "en"
                    if (!_hasMessages)
                    {
                        var fallback = "i18n/en-lang.json";
                        var fallbackJson = await AppHelper.GetFile(appPluginService, fallback);
                        LoadLanguage(fallbackJson);
                    }
                }
                catch (Exception ex)
                {
                    // Malformed JSON surfaces here as a wrapped JsonException with no fallback
                    // attempted, because only empty or non-object text triggers the fallback.
                    throw new InvalidOperationException($"{nameof(InitializeAndLoad)} failed", ex);
                }
            }

            /// <summary>
            /// Has no fallback, so an empty or non-object file leaves every lookup returning null.
            /// </summary>
            public async Task InitializeAndLoad(IAppPluginService appPluginService, string? fileName = null)
            {
                if (AppHelper == null)
                {
                    throw new InvalidOperationException($"{nameof(AppHelper)} is not initialized.");
                }
                var targetFileName = string.IsNullOrEmpty(fileName) ? GetLanguageFileName() : fileName;
                var json = await AppHelper.GetFile(appPluginService, targetFileName);
                LoadLanguage(json);
            }

            private string GetLanguageFileName()
            {
                if (!string.IsNullOrEmpty(languagePrefix))
                {
                    // With prefix "vi" this gives "i18n/vi-lang.json", and a null or empty prefix
                    // gives "i18n/lang.json".
                    return "i18n/" + languagePrefix + "-lang.json";
                }
                return "i18n/lang.json";
            }

            public void LoadLanguage(string json)
            {
                if (string.IsNullOrWhiteSpace(json))
                {
                    _hasMessages = false;
                    _messages = default;
                    return;
                }
                // Parse throws on malformed text before any field changes, so the previously
                // loaded messages stay in place.
                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;
                if (root.ValueKind != JsonValueKind.Object)
                {
                    _hasMessages = false;
                    _messages = default;
                    return;
                }
                // Cloned because the document is disposed when the method returns, which would
                // invalidate an element pointing into it.
                _messages = root.Clone();
                _hasMessages = true;
            }

            // The text of a key (a flat key, else a dotted path), or null where the language file has none: callers fall back with `?? key`.
            public string? Get(string key)
            {
                if (!_hasMessages || string.IsNullOrWhiteSpace(key)) return null;
                // A literal key such as "menu.save" stored at the root wins over the nested path
                // of the same spelling.
                if (_messages.TryGetProperty(key, out var flat) && flat.ValueKind == JsonValueKind.String) return flat.GetString();
                // The key "menu..save" splits like "menu.save" and walks root["menu"]["save"]; a
                // number or object at the end yields null.
                var parts = key.Split('.', StringSplitOptions.RemoveEmptyEntries);
                JsonElement cursor = _messages;
                foreach (var part in parts)
                {
                    if (cursor.ValueKind != JsonValueKind.Object) return null;
                    if (!cursor.TryGetProperty(part, out var next)) return null;
                    cursor = next;
                }
                return cursor.ValueKind == JsonValueKind.String ? cursor.GetString() : null;
            }

            // The texts of the keys in the loaded language (the callers' target language is the user's, already loaded).
            public Task<IEnumerable<string>> TranslateAsync(IEnumerable<string> keys, string? targetLanguage = null)
            {
                // ToList runs every lookup before the task is returned, and missing keys come back
                // unchanged.
                return Task.FromResult(keys.Select(key => Get(key) ?? key).ToList().AsEnumerable());
            }
        }
    }
