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
        public async Task<List<ReportNode>> GetNodesAsync(string parentId, string? language, string[]? fieldMappings)
        {
            var children = new List<ReportNode>();
            var node = new ReportNode();
            var mappedNode = new ReportNode();
            var level2 = new ReportNode();
            var lst1 = new List<ReportNode>();
            var lst2 = new List<ReportNode>();
            var lst3 = new List<ReportNode>();
            var level1Name = string.Empty;
            var dt = new GarpDataSet();
            var dt2 = new GarpDataSet();
            dt = await GarpTable.InitTableAsync(garpUrl,STAT_DATA_PATH,new System.Collections.Generic.List<string>{F_STATCODE,F_STATNAME,F_DATAYMD,F_STAT_ADD_CLASS1,F_STAT_ADD_CLASS1_NM,F_STAT_ADD_CLASS2,F_STAT_ADD_CLASS2_NM,F_STAT_ADD_CLASS3,F_STAT_ADD_CLASS3_NM,F_STAT_ADD_CLASS4,F_STAT_ADD_CLASS4_NM,F_STAT_ADD_CLASS5,F_STAT_ADD_CLASS5_NM,F_STAT_CLASS1,F_STAT_CLASS1_NM,F_DISP_DATA_FLAG,F_UNIT_NM,F_DATA_VALUE,F_STAT_GRP1,F_STAT_GRP1_NM,F_STAT_GRP2,F_STAT_GRP2_NM,F_STAT_GRP3,F_STAT_GRP3_NM,F_STAT_GRP4,F_STAT_GRP4_NM,F_STAT_GRP5}).ConfigureAwait(false);
            dt2 = await GarpTable.InitTableAsync(garpUrl,STAT_DATA_PATH,new System.Collections.Generic.List<string>{F_STATCODE,F_STATNAME,F_DATAYMD,F_STAT_ADD_CLASS1,F_STAT_ADD_CLASS1_NM,F_STAT_ADD_CLASS2,F_STAT_ADD_CLASS2_NM,F_STAT_ADD_CLASS3,F_STAT_ADD_CLASS3_NM,F_STAT_ADD_CLASS4,F_STAT_ADD_CLASS4_NM,F_STAT_ADD_CLASS5,F_STAT_ADD_CLASS5_NM,F_STAT_CLASS1,F_STAT_CLASS1_NM,F_DISP_DATA_FLAG,F_UNIT_NM,F_DATA_VALUE,F_STAT_GRP1,F_STAT_GRP1_NM,F_STAT_GRP2,F_STAT_GRP2_NM,F_STAT_GRP3,F_STAT_GRP3_NM,F_STAT_GRP4,F_STAT_GRP4_NM,F_STAT_GRP5}).ConfigureAwait(false);

            if (string.IsNullOrEmpty(parentId))
            {
                // First group of folders
                lst1 = new List<ReportNode>();
                dt.SetRange(F_RANGE1_FROM, F_RANGE1_TO);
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
                    level1Name = dt.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_COMMA, F_SRCH_N);
                    lst3 = new List<ReportNode>();
                    dt2.SetRange(F_SRCH_PREFIX1 + level1Name, F_SRCH_PREFIX1 + level1Name + DATA_LIMIT_VALUE);
                    await dt2.First();
                    while (!dt2.Eof)
                    {
                        if (dt2.GetFieldByName(F_STATCODE).Value().EndsWith(F_SRCH_END))
                        {
                            level2 = new ReportNode
                            {
                                NodeId = dt2.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_END, F_SRCH_N),
                                Id = dt2.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_PREFIX1, F_SRCH_N).Replace(F_SRCH_END, F_SRCH_N).Substring(2),
                                Name = dt2.GetFieldByName(F_STATNAME).Value(),
                                Children = new List<ReportNode>(),
                                ChildrenLoaded = false
                            };
                            lst3.Add(level2);
                        }
                        await dt2.Next();
                    }
                    node.Children = lst3;
                    lst1.Add(node);
                    await dt.Next();
                }

                // Second group of folders
                lst2 = new List<ReportNode>();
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
                    lst3 = new List<ReportNode>();
                    dt2.SetRange(F_SRCH_PREFIX2 + level1Name, F_SRCH_PREFIX2 + level1Name + DATA_LIMIT_VALUE);
                    await dt2.First();
                    while (!dt2.Eof)
                    {
                        if (dt2.GetFieldByName(F_STATCODE).Value().EndsWith(F_SRCH_END))
                        {
                            level2 = new ReportNode
                            {
                                NodeId = dt2.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_END, F_SRCH_N),
                                Id = dt2.GetFieldByName(F_STATCODE).Value().Replace(F_SRCH_PREFIX2, F_SRCH_N).Replace(F_SRCH_END, F_SRCH_N).Substring(3),
                                Name = dt2.GetFieldByName(F_STATNAME).Value(),
                                Children = new List<ReportNode>(),
                                ChildrenLoaded = false
                            };
                            lst3.Add(level2);
                        }
                        await dt2.Next();
                    }
                    node.Children = lst3;
                    lst2.Add(node);
                    await dt.Next();
                }

                node = new ReportNode
                {
                    NodeId = F_SRCH_COMMA,
                    Id = F_SRCH_N,
                    Name = F_SRCH_N,
                    Children = lst1,
                    ChildrenLoaded = false,
                };
                children.Add(node);
                node = new ReportNode
                {
                    NodeId = F_SRCH_ALL,
                    Id = F_SRCH_N,
                    Name = F_SRCH_N,
                    Children = lst2,
                    ChildrenLoaded = false,
                };
                children.Add(node);
            }
            else
            {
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
                        await dt.Next();
                    }
                }
                else
                {
                    // Report entries below a folder
                    await dt.FindNext(parentId + F_SRCH_FIRST).ConfigureAwait(false);
                    while (dt.GetFieldByName(F_STATCODE).Value().StartsWith(parentId))
                    {
                        level1Name = dt.GetFieldByName(F_STATCODE).Value().Substring(0, 7).Trim();
                        if (await dt.Find(level1Name + F_SRCH_END).ConfigureAwait(false))
                        {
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
                            node.Id = dt.GetFieldByName(F_STATCODE).Value().Substring(4, 3).Trim();
                            node.ReportId = parentId.Substring(2) + REPORT_ID_SEPARATOR + node.Id;
                            if (parentId.StartsWith(F_SRCH_SHORT_ID))
                            {
                                node.Id = dt.GetFieldByName(F_STATCODE).Value().Substring(5, 2).Trim();
                                node.ReportId = parentId.Substring(2) + REPORT_ID_SEPARATOR + node.Id;
                            }
                            if (!string.IsNullOrEmpty(language))
                            {
                                if (await dt.FindKey(level1Name.Substring(0, 1).ToLower() + level1Name.Substring(2) + LANGUAGE_KEY_SEPARATOR + language))
                                {
                                    node.Name = dt.GetFieldByName(F_STATNAME).Value();
                                }
                            }
                            if (onNodeLoaded != null)
                            {
                                nodeMessage = NODE_MESSAGE_PREFIX + JsonSerializer.Serialize(node);
                                onNodeLoaded.Invoke(ref nodeMessage);
                            }
                            children.Add(node);

                            foreach (var parts in fieldMappings.Where(mapping => IsMappingForNode(mapping, node)).Select(mapping => SplitMapping(mapping)).Where(split => IsValidMapping(split)).ToList())
                            {
                                if (parts != null && parts.Length >= 3)
                                {
                                    var fileName = parts[1];
                                    var mappedName = parts[2];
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
                                    if (onNodeLoaded != null)
                                    {
                                        nodeMessage = NODE_MESSAGE_PREFIX + JsonSerializer.Serialize(mappedNode);
                                        onNodeLoaded.Invoke(ref nodeMessage);
                                    }
                                    children.Add(mappedNode);
                                }
                            }
                        }
                        await dt.FindNext(level1Name + F_SRCH_NEXT).ConfigureAwait(false);
                    }
                }
            }
            return children;
        }
    }
}
