/*
 * Downloads the gzip bundle list through Loader, requires it to end with an "[EOF]\n" marker,
 * compares its first line with Manager.dataVersion, then parses each further line into Data
 * entries indexed in Manager's pack tables. Bracketed header lines switch the target pack:
 * "[main]" selects Manager.packData, any other name a fresh Manager.Pack whose entries point at
 * that wrapper file's Data. A version mismatch triggers one forced redownload; a second mismatch,
 * a missing marker or a loader error goes to onError, and a full parse calls onCompleted.
 */
namespace AlmeFen 
{
    using UnityEngine;
    using System.Collections.Generic;

    public class Initializer {

        public string               assetBundleVersion  = null;
        public System.Action        onCompleted         = null;
        public System.Action<string, System.Exception>
                                    onError             = null;

        /// <summary>
        /// Set by the loader error handler; once true, later completions on this instance are
        /// ignored.
        /// </summary>
        private bool                error               = false;
        /// <summary>
        /// True only during the forced reload, so a second version mismatch is reported instead of
        /// looping.
        /// </summary>
        private bool                redownloaded        = false;

        public virtual void Load(bool redownload = false) {
        
            System.Action<Data> onCompleted = 
                (_data) => {
                    if (error) {
                        return;
                    }
                    
                    Parse(_data);
                };

            System.Action<string, System.Exception> onError =
                (path, e) => {
                    error = true;
                    
                    if (this.onError != null) {
                        this.onError(path, e);
                    }
                };

            // With an empty path, fullPath is "AssetBundleList.txt.gz".
            var data = new Data();
            data.type   = Define.EntryType.Raw;
            data.file   = "AssetBundleList.txt";
            data.ext    = "gz";
            data.path   = string.Empty;
            
            redownloaded = redownload;
            
            // NotExists makes Loader treat the list as needing download, and isStreaming false
            // makes Parse gunzip the result.
            if (redownload) {
                data.state        = Data.State.NotExists;
                data.isStreaming  = false;
            } else {
                // NOP
            }
            
            Loader.Add(data, onCompleted);
            // No finished callback is passed; success is signalled from Parse through onCompleted.
            Loader.Run(null, onError);
        }
        
        protected virtual void Parse(Data data) {
            
            if (data == null ||
                data.bytes == null
            ) {
                return;
            }
            
            // 解凍
            // 初回オープン時だけバイナリに展開されている
            byte[] buffer = null;

            if (!data.isStreaming) {
                buffer = Ionic.Zlib.GZipStream.UncompressBuffer(data.bytes);
            } else {
                buffer = data.bytes;
            }
            
            // Compares the last six bytes with the marker; a buffer shorter than six fails on the
            // first negative offset, e.g. length 4 gives offset -2 at j = 0.
            System.Func<bool> checkEOF =
                () => {
                    byte[] eofToken = new byte[] { 
                        (byte)'[', (byte)'E', (byte)'O', (byte)'F', (byte)']', (byte)'\n' 
                    };
                    
                    for (int j = 0; j < eofToken.Length; j++) {
                        int offset = buffer.Length - eofToken.Length + j;
                        if (offset < 0 || offset >= buffer.Length) {
                            return false;
                        }
                        if (buffer[offset] != eofToken[j]) {
                            return false;
                        }
                    }
                    return true;
                };

            if (!checkEOF()) {
                var exception = new Exception(string.Empty, AlmeFen.Exception.Code.Parse);
                if (onError != null) {
                    onError(data.fullPath, exception);
                }

                return;
            }
            
            // テキストデータへ
            using (var ms = new System.IO.MemoryStream(buffer)) {
                using (var sr = new System.IO.StreamReader(ms)) {
                    // バンドルバージョンをチェック
                    assetBundleVersion = sr.ReadLine();

                    // A version mismatch discards this buffer and downloads again once. If the fresh
                    // download still has another version, an error is reported.
                    if (string.Compare(assetBundleVersion, Manager.dataVersion) != 0) {
                        if (redownloaded) {
                            var versionException = new Exception(string.Empty, AlmeFen.Exception.Code.Parse);
                            if (onError != null) {
                                onError(data.fullPath, versionException);
                            }
                            return;
                        }
                        // バージョン違いで最新を取ってくる
                        Load(true);
                        return;
                    }
                    
                    // Entries before any header go to the main pack with no wrapper.
                    var  pack  = Manager.packData;
                    Data wrap  = null;
                    
                    // その後の詳細データのパース
                    string line = null;
                    while ((line = sr.ReadLine()) != null) {
                        if (string.IsNullOrEmpty(line)) {
                            continue;
                        }
                        
                        // A line holding '[' anywhere counts as a header, and its name is the line
                        // minus its first and last characters: "[voice]" gives "voice".
                        int wIdx = line.IndexOf('[');
                        
                        if (wIdx >= 0) {
                            string wrapFile = line.Substring(1, line.Length - 2);
                            
                            if (string.Compare(wrapFile, "main") == 0) {
                                pack    = Manager.packData;
                                wrap    = null;
                            } else
                            {
                                // Each following entry gets this Data as its pack, which
                                // Loader._Add follows to queue the wrapper instead of the entry.
                                wrap = Manager.GetData(wrapFile);
                                
                                // A new Pack replaces any earlier one of the same name, so a
                                // repeated header drops the entries collected under it before.
                                Manager.packDictionary[wrapFile] = new Manager.Pack();
                                        
                                pack = Manager.packDictionary[wrapFile];
                            }
                            
                            continue;
                        }
                        
                        var data1 = ParseLine(line, pack);
                        data1.pack = wrap;
                    }
                }
            }

            if (onCompleted != null) {
                onCompleted();
            }
        }

        // 派生クラスで上書き可能
        protected virtual Data ParseLine(string line) {
            var attrList = line.Split(new char[] { '|' });

            var data = new Data();
            
            if (attrList.Length > 0) {
                data.SetType( attrList[0] );
            }
            if (attrList.Length > 1) {
                data.file = attrList[1];
            }
            if (attrList.Length > 2) {
                data.ext = attrList[2];
            }
            if (attrList.Length > 3) {
                data.path = attrList[3];
            }
            if (attrList.Length > 4) {
                data.category = attrList[4];
            }
            if (attrList.Length > 5) {
                data.tags = attrList[5].Split(new char[] { ',' });
            }
            if (attrList.Length > 6) {
                data.size = int.Parse(attrList[6]);
            }
            if (attrList.Length > 7) {
                data.md5 = attrList[7];
            }

            return data;
        }
        
        /// <summary>
        /// dataList keeps every parsed line, while dataDic keeps the last entry per fullPath;
        /// entries with empty path, category or tag are left out of those lookups.
        /// </summary>
        protected virtual Data ParseLine(string line, Manager.Pack pack) {
            
            var data = ParseLine(line);
            
            pack.dataList.Add(data);
            pack.dataDic[data.fullPath] = data;
            
            if (!string.IsNullOrEmpty(data.path)) {
                if (pack.directoryDic.ContainsKey(data.path)) {
                    pack.directoryDic[data.path].Add(data);
                } else {
                    pack.directoryDic[data.path] = new List<Data>();
                    pack.directoryDic[data.path].Add(data);
                }
            }
            if (!string.IsNullOrEmpty(data.category)) {
                if (pack.categoryDic.ContainsKey(data.category)) {
                    pack.categoryDic[data.category].Add(data);
                } else {
                    pack.categoryDic[data.category] = new List<Data>();
                    pack.categoryDic[data.category].Add(data);
                }
            }
            if (data.tags != null) {
                for (int i = 0; i < data.tags.Length; ++i) {
                    if (!string.IsNullOrEmpty(data.tags[i])) {
                        if (pack.tagDic.ContainsKey(data.tags[i])) {
                            pack.tagDic[data.tags[i]].Add(data);
                        } else {
                            pack.tagDic[data.tags[i]] = new List<Data>();
                            pack.tagDic[data.tags[i]].Add(data);
                        }
                    }
                }
            }

            return data;
        }
    }
}
