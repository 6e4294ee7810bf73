// Browser functions that the favourites page (/report.favorite) calls by name through IJSRuntime.

window.isCookieEnabled = () => navigator.cookieEnabled;

// Theme: the generator colours and the plug-in settings are put into the page head once; checkStringPattern tells
// whether the head already holds a piece (the shipped files name themselves in their first comment).
window.checkStringPattern = (pattern) => document.head.innerHTML.includes(pattern);
window.SetGeneratorVariable = (css) => {
    const style = document.createElement("style");
    style.textContent = css;
    document.head.appendChild(style);
};
window.SetPluginVariable = (json) => {
    const script = document.createElement("script");
    script.type = "application/json";
    script.id = "PluginSettings";
    script.textContent = json;
    document.head.appendChild(script);
};
window.setAppColorScheme = (scheme, version) => {
    document.documentElement.dataset.colorScheme = scheme;
    document.documentElement.dataset.colorSchemeVersion = version;
};

// Update check: the manifest { version, downloadUrl, notes, mandatory }, or null where there is none.
window.checkForUpdates = async (manifestFilename) => {
    try {
        const response = await fetch(manifestFilename, { cache: "no-store" });
        return response.ok ? await response.json() : null;
    } catch {
        return null;
    }
};

// A short message at the bottom of the page (licence state).
window.showSnackbar = (type, text) => {
    const note = document.createElement("div");
    note.className = "report-favorite-snackbar " + type;
    note.textContent = text;
    note.style.cssText = "position:fixed;bottom:16px;left:50%;transform:translateX(-50%);padding:8px 16px;border-radius:4px;background:#323232;color:#fff;z-index:2000";
    document.body.appendChild(note);
    setTimeout(() => note.remove(), 4000);
};

// Downloads base64 content under the data-URL prefix given (the exported favourites).
window.dlFile = (base64, prefix, fileName) => {
    const link = document.createElement("a");
    link.href = prefix + "," + base64;
    link.download = fileName || "favorites.json";
    document.body.appendChild(link);
    link.click();
    link.remove();
};
