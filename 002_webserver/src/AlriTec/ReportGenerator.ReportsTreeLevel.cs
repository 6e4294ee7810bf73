/*
 * Builds one level of a report tree as lists of ReportNode, reading records through two
 * GarpDataSet tables that are opened on the same socket with the same field list. With no parent
 * path, it returns two top-level nodes, and each holds folder nodes that already contain their
 * report children from two different key ranges. With a parent path that starts with the first
 * prefix, it lists only the subfolders in that range. Otherwise it walks the records that follow
 * the parent path and emits leaf report nodes, plus a file node for each leaf that has a matching
 * entry in files. Buffered reads fetch one row with First, then readCounter rows per Next, until
 * Eof.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
namespace AlriTec
{
    public partial class ReportGenerator : IDisposable
    {
        /// <summary>
        /// Возвращает уровень дерева отчётов.
        /// </summary>
        public async Task<List<ReportNode>> GetReportsTreeLevel(string? parentFolderPath, int readCounter, string[] files){
            // node, child and fileNode are reused across iterations, but each is reassigned to a
            // new object before it is added, so entries already in the lists are never
            // overwritten.
            ReportNode node = new ReportNode();
            ReportNode fileNode = new ReportNode(), child = new ReportNode();
            var        result = new List<ReportNode>();
            var        firstFolders = new List<ReportNode>();
            var        secondFolders = new List<ReportNode>();
            var        children = new List<ReportNode>();
            string     key = string.Empty;
            GarpDataSet folders = new GarpDataSet();
            GarpDataSet items = new GarpDataSet();
            // Two tables are needed because items is repositioned inside the folder loop while
            // folders must keep its own cursor; the empty sets created above are replaced here.
            folders = await GarpTable.InitTableAsync(this._socket, a.ho.쟓읺(), new List<string>(27) {
                    a.ho.쟄잴(), a.ho.쟄쟔(), a.ho.쟄쟙(), a.ho.쟍잰(), a.ho.쟍쟛(),
                    a.ho.쟍잹(), a.ho.쟍쟐(), a.ho.쟍잃(),
                    a.ho.쟍잠(), a.ho.쟍잷(), a.ho.쟍쟇(), a.ho.쟍쟷(), a.ho.쟍장(),
                    a.ho.쟙쟶(), a.ho.쟍쟆(), a.ho.쟫잳(),
                    a.ho.쟫잻(), a.ho.쟫잊(), a.ho.쟫인(), a.ho.쟫잌(), a.ho.쟍쟞(),
                    a.ho.쟍잺(), a.ho.쟍쟅(), a.ho.쟍쟘(), a.ho.쟍일(), a.ho.쟍잂(), a.ho.쟍잙() })
                .ConfigureAwait(false);
            items = await GarpTable.InitTableAsync(this._socket, a.ho.쟓읺(), new List<string>(27) {
                    a.ho.쟄잴(), a.ho.쟄쟔(), a.ho.쟄쟙(), a.ho.쟍잰(), a.ho.쟍쟛(),
                    a.ho.쟍잹(), a.ho.쟍쟐(), a.ho.쟍잃(),
                    a.ho.쟍잠(), a.ho.쟍잷(), a.ho.쟍쟇(), a.ho.쟍쟷(), a.ho.쟍장(),
                    a.ho.쟙쟶(), a.ho.쟍쟆(), a.ho.쟫잳(),
                    a.ho.쟫잻(), a.ho.쟫잊(), a.ho.쟫인(), a.ho.쟫잌(), a.ho.쟍쟞(),
                    a.ho.쟍잺(), a.ho.쟍쟅(), a.ho.쟍쟘(), a.ho.쟍일(), a.ho.쟍잂(), a.ho.쟍잙() })
                .ConfigureAwait(false);

            // A null or empty parent path means the root level, which loads both top-level groups
            // and their report children in one call.
            if(string.IsNullOrEmpty(parentFolderPath)){
                firstFolders = new List<ReportNode>();
                folders.SetRange(a.ho.잴쟊(), a.ho.잴자());
                folders.bufferRead                   = true;
                // The first fetch asks for a single row and later Next calls ask for readCounter
                // rows, so each outer pass processes one buffered batch until Eof.
                folders.bufferReadCounter            = 1;
                await folders.First().ConfigureAwait(true);
                while(!folders.Eof){
                    foreach(var row in folders.bufferTable){
                        // NodeId and Id come from the first listed field, each with the same
                        // prefix replaced by a different string, and Name reuses the string that
                        // replaces the prefix in Id.
                        node = new ReportNode { NodeId = row[a.ho.쟄잴()].Replace(a.ho.쟓쟎(),a.ho.잩()), Id = row[a.ho.쟄잴()].Replace(a.ho.쟓쟎(),a.ho.잿()), Name = a.ho.잿(), Children = new List<ReportNode>(), ChildrenLoaded = false };
                        key = row[a.ho.쟄잴()].Replace(a.ho.쟓쟎(), a.ho.잿());
                        children = new List<ReportNode>();
                        // The items range runs from prefix+key to prefix+key+suffix, which limits
                        // the scan to records that belong to this folder.
                        items.SetRange(a.ho.쟓쟤()+key, a.ho.쟓쟤()+key+a.ho.잴잕());
                        items.bufferRead                   = true;
                        items.bufferReadCounter            = 1;
                        await items.First().ConfigureAwait(true);
                        while(!items.Eof){
                            foreach(var item in items.bufferTable){
                                // Only records whose first field ends with this suffix become
                                // report children, and other records in the range are skipped.
                                if(item[a.ho.쟄잴()].EndsWith(a.ho.쟄쟉())){
                                    // Id removes the prefix and the suffix, then drops the first
                                    // two characters, so the remaining value must be at least two
                                    // characters long or Substring throws.
                                    child = new ReportNode { NodeId = item[a.ho.쟄잴()].Replace(a.ho.쟄쟉(),a.ho.잿()), Id = item[a.ho.쟄잴()].Replace(a.ho.쟓쟤(),a.ho.잿()).Replace(a.ho.쟄쟉(),a.ho.잿()).Substring(2),
                                            Name = item[a.ho.쟄쟔()], Children = new List<ReportNode>(), ChildrenLoaded = false };
                                    children.Add(child);
                                }
                            }
                            items.bufferRead                   = true;
                            items.bufferReadCounter            = readCounter;
                            await items.Next().ConfigureAwait(true);
                        }
                        // The collected list replaces the empty Children list that the node was
                        // created with.
                        node.Children = children;
                        firstFolders.Add(node);
                    }
                    folders.bufferRead                   = true;
                    folders.bufferReadCounter            = readCounter;
                    await folders.Next().ConfigureAwait(true);
                }

                // This second pass repeats the first one with a different folder range and a
                // different item prefix, and its nodes go to the second top-level node.
                secondFolders = new List<ReportNode>();
                folders.SetRange(a.ho.잴쟫(), a.ho.잴쟄());
                folders.bufferRead                   = true;
                folders.bufferReadCounter            = 1;
                await folders.First().ConfigureAwait(true);
                while(!folders.Eof){
                    foreach(var row in folders.bufferTable){
                        node = new ReportNode { NodeId = row[a.ho.쟄잴()].Replace(a.ho.쟓쟎(),a.ho.잩()), Id = row[a.ho.쟄잴()].Replace(a.ho.쟓쟎(),a.ho.잿()), Name = a.ho.잿(), Children = new List<ReportNode>(), ChildrenLoaded = false };
                        key = row[a.ho.쟄잴()].Replace(a.ho.쟓쟎(), a.ho.잿());
                        children = new List<ReportNode>();
                        items.SetRange(a.ho.쟓쟑()+key, a.ho.쟓쟑()+key+a.ho.잴잕());
                        items.bufferRead                   = true;
                        items.bufferReadCounter            = 1;
                        await items.First().ConfigureAwait(true);
                        while(!items.Eof){
                            foreach(var item in items.bufferTable){
                                if(item[a.ho.쟄잴()].EndsWith(a.ho.쟄쟉())){
                                    child = new ReportNode { NodeId = item[a.ho.쟄잴()].Replace(a.ho.쟄쟉(),a.ho.잿()),
                                        Id = item[a.ho.쟄잴()].Replace(a.ho.쟓쟑(),a.ho.잿()).Replace(a.ho.쟄쟉(),a.ho.잿()).Substring(2),
                                        Name = item[a.ho.쟄쟔()], Children = new List<ReportNode>(), ChildrenLoaded = false };
                                    children.Add(child);
                                }
                            }
                            items.bufferRead                   = true;
                            items.bufferReadCounter            = readCounter;
                            await items.Next().ConfigureAwait(true);
                        }
                        node.Children = children;
                        secondFolders.Add(node);
                    }
                    folders.bufferRead                   = true;
                    folders.bufferReadCounter            = readCounter;
                    await folders.Next().ConfigureAwait(true);
                }
                // The two root nodes carry fully built children but keep ChildrenLoaded false.
                node = new ReportNode { NodeId = a.ho.쟓쟎(), Id = a.ho.잿(), Name = a.ho.잿(), Children = firstFolders, ChildrenLoaded = false }; result.Add(node);
                node = new ReportNode { NodeId = a.ho.쟓쟯(), Id = a.ho.잿(), Name = a.ho.잿(), Children = secondFolders, ChildrenLoaded = false }; result.Add(node);
            }
            else if(parentFolderPath.StartsWith(a.ho.쟓쟤()) || parentFolderPath.StartsWith(a.ho.쟓쟤()))
            {
                // Subfolders are listed without their contents, so each returned node has an empty
                // Children list.
                folders.SetRange(parentFolderPath+a.ho.잴쟓(), parentFolderPath+a.ho.잴쟔());
                folders.bufferRead                   = true;
                folders.bufferReadCounter            = 1;
                await folders.First().ConfigureAwait(true);
                while(!folders.Eof){
                    foreach(var row in folders.bufferTable){
                        node = new ReportNode { NodeId = row[a.ho.쟄잴()].Replace(a.ho.쟓쟎(),a.ho.잩()), Id = row[a.ho.쟄잴()].Replace(a.ho.쟓쟎(),a.ho.잿()), Name = a.ho.잿(), Children = new List<ReportNode>(), ChildrenLoaded = false };
                        result.Add(node);
                    }
                    folders.bufferRead                   = true;
                    folders.bufferReadCounter            = readCounter;
                    await folders.Next().ConfigureAwait(true);
                }
            }else {
                // Unbuffered mode: Find and FindNext place the cursor on one record, and
                // GetFieldByName reads that record.
                folders.bufferRead                   = false;
                await folders.FindNext(parentFolderPath+a.ho.잴쟙()).ConfigureAwait(false);
                // The walk stops at the first record whose first field no longer begins with
                // parentFolderPath.
                while(folders.GetFieldByName(a.ho.쟄잴()).Value().StartsWith(parentFolderPath))
                {
                    // The report key is the first seven characters, trimmed; for example, a field
                    // of "AB12 34XYZ" gives "AB12 34".
                    key = folders.GetFieldByName(a.ho.쟄잴()).Value().Substring(0, 7).Trim();

                    // A leaf is emitted only when a record key+suffix exists, and Find moves the
                    // cursor onto that record, so the field reads below come from it.
                    if(await folders.Find(key+a.ho.쟄쟉()).ConfigureAwait(false)){
                        // The third listed field is padded to 20 characters so that the fixed
                        // slices cannot throw: Date takes characters 10–15 and Sign takes
                        // characters 5–8, both trimmed.
                        node = new ReportNode { ParentId = parentFolderPath,
                            NodeId = folders.GetFieldByName(a.ho.쟄잴()).Value().Substring(0, 7).Trim(), Name = folders.GetFieldByName(a.ho.쟄쟔()).Value(),
                            Date = folders.GetFieldByName(a.ho.쟄쟙()).Value().PadRight(20,' ').Substring(10, 6).Trim(), Sign = folders.GetFieldByName(a.ho.쟄쟙()).Value().PadRight(20,' ').Substring(5, 4).Trim(),
                            Children = new List<ReportNode>(), ChildrenLoaded = true, IsLeaf = true };
                        // Id is characters 4–6 of the first field, and ReportId is the parent path
                        // without its first two characters, a separator, then Id.
                        node.Id = folders.GetFieldByName(a.ho.쟄잴()).Value().Substring(4,3).Trim();
                        node.ReportId = parentFolderPath.Substring(2) + a.ho.쟊쟠() + node.Id;
                        // Under this other prefix, Id narrows to characters 5–6 and ReportId is
                        // rebuilt to match.
                        if(parentFolderPath.StartsWith(a.ho.잂())) { node.Id = folders.GetFieldByName(a.ho.쟄잴()).Value().Substring(5,2).Trim();
                                                              node.ReportId = parentFolderPath.Substring(2) + a.ho.쟊쟠() + node.Id; }
                        // _message is a shared field that is overwritten for each node before it
                        // is passed by reference to Callback.
                        if(Callback != null) { _message = a.ho.쟅()+JsonSerializer.Serialize(node); Callback(ref _message); }
                        result.Add(node);

                        // FirstOrDefault evaluates the lambda immediately, so it captures the
                        // current node; splitting "x_abc_Sales" gives FileName "abc" and Name
                        // "Sales", and any parts after the third are ignored.
                        var parts = files.Where(f => IsMappingForNode(f, node)).Select(f => f.Split('_')).FirstOrDefault();
                        if(parts != null && parts.Length >= 3){string fileName = parts[1]; string name = parts[2];
                            // The file node copies the leaf's identifiers, so both entries share
                            // NodeId, ReportId and Id and differ only in Name and FileName.
                            fileNode = new ReportNode { ParentId = node.ParentId, NodeId = node.NodeId, ReportId = node.ReportId, Id = node.Id, Name = name,
                                                Date = node.Date, FileName = fileName, Sign = node.Sign,
                                                Children = new List<ReportNode>(), ChildrenLoaded = true, IsLeaf = true };
                            if(Callback != null) { _message = a.ho.쟅()+JsonSerializer.Serialize(fileNode); Callback(ref _message); }
                            result.Add(fileNode);
                        }
                    }
                    // Jumping past key+suffix skips the rest of this report's records, and the
                    // while condition then checks whether the next record is still under the
                    // parent.
                    await folders.FindNext(key+a.ho.잴잴()).ConfigureAwait(false);
                }
            }
            // The result holds two roots, a list of subfolders, or the leaf and file nodes in the
            // order they were read.
            return result;
        }
    }
}
