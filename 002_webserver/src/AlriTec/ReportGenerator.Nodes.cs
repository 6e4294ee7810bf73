/*
 * Builds one level of a tree of ReportNode objects from a statistics table read through GarpTable,
 * per call of GetNodesAsync. With no parentId, it walks two key ranges of the table to make two
 * top-level folder groups, and fills each folder using a second cursor over the same table. A
 * parentId with a given prefix lists the rows in a key range below it. Any other parentId lists
 * leaf report entries, which can be renamed per language and extended by caller-supplied field
 * mappings. Each leaf also goes to Callback as a prefixed JSON message held in the shared _message
 * field.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Net.Http.Json;

namespace AlriTec
{
    public partial class ReportGenerator : IDisposable
    {
        /// <summary>
        /// Table path, field names, key-range bounds, search fragments and separators all come from
        /// calls on a.ho at type initialization, so they are read once and shared by every call of
        /// GetNodesAsync.
        /// </summary>
        private static readonly string STAT_DATA_PATH = a.ho.쟓읺(), F_STATCODE = a.ho.쟄잴(), F_STATNAME = a.ho.쟄쟔(), F_DATAYMD = a.ho.쟄쟙(),
            F_STAT_ADD_CLASS1 = a.ho.쟍잰(), F_STAT_ADD_CLASS1_NM = a.ho.쟍쟛(), F_STAT_ADD_CLASS2 = a.ho.쟍잹(), F_STAT_ADD_CLASS2_NM = a.ho.쟍쟐(),
            F_STAT_ADD_CLASS3 = a.ho.쟍잃(), F_STAT_ADD_CLASS3_NM = a.ho.쟍잠(), F_STAT_ADD_CLASS4 = a.ho.쟍잷(), F_STAT_ADD_CLASS4_NM = a.ho.쟍쟇(),
            F_STAT_ADD_CLASS5 = a.ho.쟍쟷(), F_STAT_ADD_CLASS5_NM = a.ho.쟍장(), F_STAT_CLASS1 = a.ho.쟙쟶(), F_STAT_CLASS1_NM = a.ho.쟍쟆(),
            F_DISP_DATA_FLAG = a.ho.쟫잳(), F_UNIT_NM = a.ho.쟫잻(), F_DATA_VALUE = a.ho.쟫잊(), F_STAT_GRP1 = a.ho.쟫인(), F_STAT_GRP1_NM = a.ho.쟫잌(),
            F_STAT_GRP2 = a.ho.쟍쟞(), F_STAT_GRP2_NM = a.ho.쟍잺(), F_STAT_GRP3 = a.ho.쟍쟅(), F_STAT_GRP3_NM = a.ho.쟍쟘(), F_STAT_GRP4 = a.ho.쟍일(),
            F_STAT_GRP4_NM = a.ho.쟍잂(), F_STAT_GRP5 = a.ho.쟍잙(),
            F_RANGE1_FROM = a.ho.잴쟊(), F_RANGE1_TO = a.ho.잴자(), F_RANGE2_FROM = a.ho.잴쟫(), F_RANGE2_TO = a.ho.잴쟄(),
            F_SRCH_COMMA = a.ho.쟓쟎(), F_SRCH_UNDER = a.ho.잩(), F_SRCH_ALL = a.ho.쟓쟯(), F_SRCH_UNDER2 = a.ho.쟓쟯(), F_SRCH_N = a.ho.잿(),
            F_SRCH_PREFIX1 = a.ho.쟓쟤(), F_SRCH_PREFIX2 = a.ho.쟓쟑(), F_SRCH_END = a.ho.쟄쟉(), F_SRCH_ROUND1 = a.ho.잴쟓(), F_SRCH_ROUND2 = a.ho.잴쟔(),
            F_SRCH_FIRST = a.ho.잴쟙(), F_SRCH_NEXT = a.ho.잴잴(), F_SRCH_SHORT_ID = a.ho.잂(), DATA_LIMIT_VALUE = a.ho.잴잕(),
            REPORT_ID_SEPARATOR = a.ho.쟊쟠(), LANGUAGE_KEY_SEPARATOR = a.ho.잩(), NODE_MESSAGE_PREFIX = a.ho.쟅();

        /// <summary>
        /// Only the first underscore-separated part is compared, with ordinal equality, against the
        /// node's ReportId. A ReportId that itself contains '_' can never match, because the
        /// mapping is split there too.
        /// </summary>
        private static bool IsMappingForNode(string mapping, ReportNode node) => SplitMapping(mapping)[0].Equals(node.ReportId);

        /// <summary>
        /// Splits on every underscore and keeps empty segments, so "R1__Total" gives three parts
        /// with an empty file name in the middle.
        /// </summary>
        private static string[] SplitMapping(string mapping) => mapping.Split('_');

        /// <summary>
        /// A mapping needs at least reportId, file name and display name. Parts beyond the third
        /// are ignored by the caller.
        /// </summary>
        private static bool IsValidMapping(string[] parts) => parts != null && parts.Length >= 3;

        /// <summary>
        /// Returns the nodes for one level of the tree. A null or empty parentId asks for the two
        /// root groups, and language and fieldMappings are only used for leaf entries.
        /// </summary>
        public async Task<List<ReportNode>> GetNodesAsync(string parentId, string? language, string[]? fieldMappings)
        {
            var children = new List<ReportNode>();
            var node = new ReportNode();
            var mappedNode = new ReportNode();
            var child = new ReportNode();
            var firstFolders = new List<ReportNode>();
            var secondFolders = new List<ReportNode>();
            var folderChildren = new List<ReportNode>();
            var level1Name = string.Empty;
            // Two cursors are opened on the same table with the same fields, so the inner loops
            // can move dt2 without losing dt's position in the outer loop.
            var dt = new GarpDataSet();
            var dt2 = new GarpDataSet();
            dt = await GarpTable.InitTableAsync(_socket,STAT_DATA_PATH,new System.Collections.Generic.List<string>{F_STATCODE,F_STATNAME,F_DATAYMD,F_STAT_ADD_CLASS1,F_STAT_ADD_CLASS1_NM,F_STAT_ADD_CLASS2,F_STAT_ADD_CLASS2_NM,F_STAT_ADD_CLASS3,F_STAT_ADD_CLASS3_NM,F_STAT_ADD_CLASS4,F_STAT_ADD_CLASS4_NM,F_STAT_ADD_CLASS5,F_STAT_ADD_CLASS5_NM,F_STAT_CLASS1,F_STAT_CLASS1_NM,F_DISP_DATA_FLAG,F_UNIT_NM,F_DATA_VALUE,F_STAT_GRP1,F_STAT_GRP1_NM,F_STAT_GRP2,F_STAT_GRP2_NM,F_STAT_GRP3,F_STAT_GRP3_NM,F_STAT_GRP4,F_STAT_GRP4_NM,F_STAT_GRP5}).ConfigureAwait(false);
            dt2 = await GarpTable.InitTableAsync(_socket,STAT_DATA_PATH,new System.Collections.Generic.List<string>{F_STATCODE,F_STATNAME,F_DATAYMD,F_STAT_ADD_CLASS1,F_STAT_ADD_CLASS1_NM,F_STAT_ADD_CLASS2,F_STAT_ADD_CLASS2_NM,F_STAT_ADD_CLASS3,F_STAT_ADD_CLASS3_NM,F_STAT_ADD_CLASS4,F_STAT_ADD_CLASS4_NM,F_STAT_ADD_CLASS5,F_STAT_ADD_CLASS5_NM,F_STAT_CLASS1,F_STAT_CLASS1_NM,F_DISP_DATA_FLAG,F_UNIT_NM,F_DATA_VALUE,F_STAT_GRP1,F_STAT_GRP1_NM,F_STAT_GRP2,F_STAT_GRP2_NM,F_STAT_GRP3,F_STAT_GRP3_NM,F_STAT_GRP4,F_STAT_GRP4_NM,F_STAT_GRP5}).ConfigureAwait(false);

            if (string.IsNullOrEmpty(parentId))
            {
                // First group of folders
                firstFolders = new List<ReportNode>();
                // SetRange limits the cursor to keys between the two bounds. First positions it on
                // the first such record, and each loop ends when Eof is set.
                dt.SetRange(F_RANGE1_FROM, F_RANGE1_TO);
                await dt.First();
                while (!dt.Eof)
                {
                    // NodeId and Id are both built from the same code, but F_SRCH_COMMA is
                    // replaced with different strings in each.
                    node = new ReportNode
                    {
                        NodeId = dt.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_COMMA, F_SRCH_UNDER),
                        Id = dt.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_COMMA, F_SRCH_N),
                        Name = F_SRCH_N,
                        Children = new List<ReportNode>(),
                        ChildrenLoaded = false
                    };
                    level1Name = dt.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_COMMA, F_SRCH_N);
                    folderChildren = new List<ReportNode>();
                    // Restricts dt2 to keys starting at the prefix plus this folder's code,
                    // bounded above by the same text followed by DATA_LIMIT_VALUE.
                    dt2.SetRange(F_SRCH_PREFIX1 + level1Name, F_SRCH_PREFIX1 + level1Name + DATA_LIMIT_VALUE);
                    await dt2.First();
                    while (!dt2.Eof)
                    {
                        // Only rows whose code ends in F_SRCH_END become children. Other rows are
                        // passed over, and Next still runs for them.
                        if (dt2.GetFieldByName(F_STATCODE).Value().EndsWith(F_SRCH_END))
                        {
                            child = new ReportNode
                            {
                                NodeId = dt2.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_END, F_SRCH_N),
                                Id = dt2.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_PREFIX1, F_SRCH_N).Replace(F_SRCH_END, F_SRCH_N).Substring(2),
                                Name = dt2.GetFieldByName(F_STATNAME).Value(),
                                Children = new List<ReportNode>(),
                                ChildrenLoaded = false
                            };
                            folderChildren.Add(child);
                        }
                        await dt2.Next();
                    }
                    // Children are attached in full here, yet ChildrenLoaded is left false on the
                    // folder node.
                    node.Children = folderChildren;
                    firstFolders.Add(node);
                    await dt.Next();
                }

                // Second group of folders
                secondFolders = new List<ReportNode>();
                // The second group follows the same two-cursor pattern, using F_SRCH_ALL,
                // F_SRCH_UNDER2 and F_SRCH_PREFIX2 in place of the first group's strings.
                dt.SetRange(F_RANGE2_FROM, F_RANGE2_TO);
                await dt.First();
                while (!dt.Eof)
                {
                    node = new ReportNode
                    {
                        NodeId = dt.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_ALL, F_SRCH_UNDER2),
                        Id = dt.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_ALL, F_SRCH_N),
                        Name = F_SRCH_N,
                        Children = new List<ReportNode>(),
                        ChildrenLoaded = false
                    };
                    level1Name = dt.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_ALL, F_SRCH_N);
                    folderChildren = new List<ReportNode>();
                    dt2.SetRange(F_SRCH_PREFIX2 + level1Name, F_SRCH_PREFIX2 + level1Name + DATA_LIMIT_VALUE);
                    await dt2.First();
                    while (!dt2.Eof)
                    {
                        if (dt2.GetFieldByName(F_STATCODE).Value().EndsWith(F_SRCH_END))
                        {
                            child = new ReportNode
                            {
                                NodeId = dt2.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_END, F_SRCH_N),
                                Id = dt2.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_PREFIX2, F_SRCH_N).Replace(F_SRCH_END, F_SRCH_N).Substring(3),
                                Name = dt2.GetFieldByName(F_STATNAME).Value(),
                                Children = new List<ReportNode>(),
                                ChildrenLoaded = false
                            };
                            folderChildren.Add(child);
                        }
                        await dt2.Next();
                    }
                    node.Children = folderChildren;
                    secondFolders.Add(node);
                    await dt.Next();
                }

                // Two root nodes wrap the groups. Their NodeIds are the very strings that each
                // group replaced inside its codes, so an empty table still yields both roots with
                // empty child lists.
                node = new ReportNode
                {
                    NodeId = F_SRCH_COMMA,
                    Id = F_SRCH_N,
                    Name = F_SRCH_N,
                    Children = firstFolders,
                    ChildrenLoaded = false,
                };
                children.Add(node);
                node = new ReportNode
                {
                    NodeId = F_SRCH_ALL,
                    Id = F_SRCH_N,
                    Name = F_SRCH_N,
                    Children = secondFolders,
                    ChildrenLoaded = false,
                };
                children.Add(node);
            }
            else
            {
                // A folder-level request lists every row keyed between parentId plus F_SRCH_ROUND1
                // and parentId plus F_SRCH_ROUND2, with no end-marker filter.
                if (parentId.StartsWith(F_SRCH_PREFIX1) || parentId.StartsWith(F_SRCH_PREFIX1))
                {
                    dt.SetRange(parentId + F_SRCH_ROUND1, parentId + F_SRCH_ROUND2);
                    await dt.First();
                    while (!dt.Eof)
                    {
                        node = new ReportNode
                        {
                            NodeId = dt.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_COMMA, F_SRCH_UNDER),
                            Id = dt.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_COMMA, F_SRCH_N),
                            Name = F_SRCH_N,
                            Children = new List<ReportNode>(),
                            ChildrenLoaded = false
                        };
                        children.Add(node);
                        await dt.Next();
                    }
                }
                else
                {
                    // Report entries below a folder
                    await dt.FindNext(parentId + F_SRCH_FIRST).ConfigureAwait(false);
                    // The walk continues while the current code still begins with parentId.
                    // StartsWith(string) compares using the current culture.
                    while (dt.GetFieldByName(F_STATCODE).Value().StartsWith(parentId))
                    {
                        // The first seven characters, trimmed, form the group key for one report.
                        // Substring(0, 7) throws if the code is shorter than seven characters.
                        level1Name = dt.GetFieldByName(F_STATCODE).Value().Substring(0, 7).Trim();
                        // An entry is produced only if the row keyed by the group key plus
                        // F_SRCH_END exists. Find leaves the cursor on that row, so the field
                        // reads below come from it.
                        if (await dt.Find(level1Name + F_SRCH_END).ConfigureAwait(false))
                        {
                            // DATAYMD is padded to 20 characters so both substrings stay in
                            // bounds. Sign is taken from characters 5 to 8 and Date from 10 to 15,
                            // so a 12-character value gives a Date of just characters 10 and 11
                            // once the padding is trimmed.
                            node = new ReportNode
                            {
                                ParentId = parentId,
                                NodeId = dt.GetFieldByName(F_STATCODE).Value().Substring(0, 7).Trim(),
                                Name = dt.GetFieldByName(F_STATNAME).Value(),
                                Date = dt.GetFieldByName(F_DATAYMD).Value().PadRight(20, ' ').Substring(10, 6).Trim(),
                                Sign = dt.GetFieldByName(F_DATAYMD).Value().PadRight(20, ' ').Substring(5, 4).Trim(),
                                Children = new List<ReportNode>(),
                                ChildrenLoaded = true,
                                IsLeaf = true
                            };
                            // Id is characters 4 to 6 of the code, and ReportId joins parentId
                            // without its first two characters to this Id. For example, parentId
                            // "XY123" with Id "456" gives "123" + REPORT_ID_SEPARATOR + "456".
                            node.Id = dt.GetFieldByName(F_STATCODE).Value().Substring(4, 3).Trim();
                            node.ReportId = parentId.Substring(2) + REPORT_ID_SEPARATOR + node.Id;
                            // Under parents with the F_SRCH_SHORT_ID prefix, Id is the two
                            // characters at positions 5 and 6, and ReportId is rebuilt from that.
                            if (parentId.StartsWith(F_SRCH_SHORT_ID))
                            {
                                node.Id = dt.GetFieldByName(F_STATCODE).Value().Substring(5, 2).Trim();
                                node.ReportId = parentId.Substring(2) + REPORT_ID_SEPARATOR + node.Id;
                            }
                            if (!string.IsNullOrEmpty(language))
                            {
                                // The language key lowercases the first character of the group
                                // key, skips its second character, and appends the separator and
                                // language. So "AB12345" with "en" gives "a12345" +
                                // LANGUAGE_KEY_SEPARATOR + "en", and a hit replaces Name with the
                                // name on that row.
                                if (await dt.FindKey(level1Name.Substring(0, 1).ToLower() + level1Name.Substring(2) + LANGUAGE_KEY_SEPARATOR + language))
                                {
                                    node.Name = dt.GetFieldByName(F_STATNAME).Value();
                                }
                            }
                            // _message is an instance field passed by ref, so the callback may
                            // replace it. Calls on the same instance share this field.
                            if (Callback != null)
                            {
                                _message = NODE_MESSAGE_PREFIX + JsonSerializer.Serialize(node);
                                Callback.Invoke(ref _message);
                            }
                            children.Add(node);

                            // A null fieldMappings is treated as empty. Every mapping whose first
                            // part equals this node's ReportId adds one extra sibling node, listed
                            // in the order the mappings are given.
                            foreach (var parts in (fieldMappings ?? []).Where(mapping => IsMappingForNode(mapping, node)).Select(mapping => SplitMapping(mapping)).Where(split => IsValidMapping(split)).ToList())
                            {
                                if (parts != null && parts.Length >= 3)
                                {
                                    var fileName = parts[1];
                                    var mappedName = parts[2];
                                    // The mapped node copies every field of its source except Name
                                    // and FileName, which come from the mapping. It is sent to
                                    // Callback and added right after its source.
                                    mappedNode = new ReportNode
                                    {
                                        ParentId = node.ParentId,
                                        NodeId = node.NodeId,
                                        ReportId = node.ReportId,
                                        Id = node.Id,
                                        Name = mappedName,
                                        Date = node.Date,
                                        FileName = fileName,
                                        Sign = node.Sign,
                                        Children = new List<ReportNode>(),
                                        ChildrenLoaded = true,
                                        IsLeaf = true
                                    };
                                    if (Callback != null)
                                    {
                                        _message = NODE_MESSAGE_PREFIX + JsonSerializer.Serialize(mappedNode);
                                        Callback.Invoke(ref _message);
                                    }
                                    children.Add(mappedNode);
                                }
                            }
                        }
                        // Searches for the group key plus F_SRCH_NEXT so the cursor moves on to
                        // the next report group. This runs whether or not an entry was built for
                        // the current group.
                        await dt.FindNext(level1Name + F_SRCH_NEXT).ConfigureAwait(false);
                    }
                }
            }
            // The list holds two roots for a root request. Otherwise it can be empty when nothing
            // lies in the searched range.
            return children;
        }
    }
}
