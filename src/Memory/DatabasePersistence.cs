/*
 * Stores SharedObject data as files or as bundled Base64 text resources. Writing serializes the
 * object to bytes, wraps them with BinaryFormatter as a byte array and passes that through an
 * XorStream keyed by _password. The result is saved either as raw bytes at GetPath(key) or as
 * Base64 text at that path plus .txt. Reading reverses this: ReadSerializedByteArray parses the
 * byte-array record by hand, then a TE is rebuilt through mergeWith. Every read and write catches
 * and logs its own exceptions, so failures show up as null results or missing files rather than
 * throws.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Net;
using SmoothMoves;
using Commons;

namespace Memory
{
    /// <typeparam name="TE">Tipo de valor almacenado</typeparam>
    public class DatabasePersistence<TE> where TE : SharedObject
    {
        /// <summary>
        /// One instance per closed TE; it shares the key and the cached root path across all reads
        /// and writes of that type.
        /// </summary>
        public static readonly DatabasePersistence<TE> Instance = new DatabasePersistence<TE>();

        /// <summary>
        /// Key for every XorStream here; reading must use the same bytes that writing used.
        /// </summary>
        private byte[] _password;
        /// <summary>
        /// Prefix ending in /db-, filled by the first GetPath call and reused on platforms other
        /// than iOS.
        /// </summary>
        private string rootPath;

        private DatabasePersistence() {
            BuildCrytoProvider();
        }

        private string GetPath(string fileName) {
            string root = rootPath;
            // iOS recomputes the root on every call because the folder depends on whether fileName
            // is cacheable.
            if (root == null || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) {
                string path = ".";
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) {
                    // Drops the last five characters and then everything from the last slash, e.g.
                    // /a/app/Documents becomes /a/app/Docu and then /a/app; if the result is empty
                    // the path stays '.'.
                    string cleanDataPath = UnityEngine.Application.persistentDataPath.Substring(0, UnityEngine.Application.persistentDataPath.Length - 5);
                    cleanDataPath = cleanDataPath.Substring(0, cleanDataPath.LastIndexOf('/'));

                    if (CanUsePath(cleanDataPath)) {
                        // Cacheable keys go under Library/Caches and others under Documents,
                        // giving e.g. /a/app/Documents/db-key.
                        path = cleanDataPath + (Database<TE>.IsCacheable(fileName) ? "/Library/Caches" : "/Documents");
                    }
                } else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android) {
                    path = UnityEngine.Application.persistentDataPath;
                }
                
                // On platforms other than iOS and Android the prefix is relative, ./db-, so files
                // land in the process working directory.
                root = path + "/db-";
                rootPath = root;
            }         
            return root + fileName;
        }

        private bool CanUsePath(string path)
        {
            // Logs every Unity path so an empty base can be diagnosed; the caller then keeps the
            // relative fallback.
            if (String.IsNullOrEmpty(path)) {
                UnityEngine.Debug.LogError("dataPath=" + UnityEngine.Application.dataPath + 
                    " persistentDataPath=" + UnityEngine.Application.persistentDataPath + 
                    " streamingAssetsPath=" + UnityEngine.Application.streamingAssetsPath + 
                    " temporaryCachePath=" + UnityEngine.Application.temporaryCachePath);
                return false;
            }
            return true;
        }

        private void BuildCrytoProvider() {
            _password = new byte[32] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
                                      0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
                                      0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
                                      0x00, 0x00};
        }

        /// <summary>
        /// Reads from the bundled resource, not from disk; callers who want the saved file must
        /// pass false.
        /// </summary>
        public TE Read(string key) {
            return Read(key, true);
        }

        // Reads the byte array written by BinaryFormatter.Serialize(stream, byte[]) without resolving any type.
        private static byte[] ReadSerializedByteArray(Stream stream) {
            var reader = new BinaryReader(stream);
            // Expects the header record, type 0, whose four ids and versions are read but not
            // checked.
            if (reader.ReadByte() != 0x00) {
                throw new SerializationException("Unexpected header record");
            }
            reader.ReadInt32(); // root id
            reader.ReadInt32(); // header id
            reader.ReadInt32(); // major version
            reader.ReadInt32(); // minor version
            // Next must be a single-primitive-array record, the form BinaryFormatter uses for a
            // byte array.
            if (reader.ReadByte() != 0x0F) {
                throw new SerializationException("Unexpected record, byte array expected");
            }
            reader.ReadInt32(); // object id
            int length = reader.ReadInt32();
            // Element type code 2 means bytes; a negative length or any other code means the
            // stream is not what WriteBinaryData or Write produced.
            if (length < 0 || reader.ReadByte() != 0x02) {
                throw new SerializationException("Unexpected byte array definition");
            }
            byte[] data = reader.ReadBytes(length);
            // ReadBytes returns fewer bytes at end of stream instead of throwing, so a truncated
            // file is caught here; any bytes after the array are ignored.
            if (data.Length != length) {
                throw new SerializationException("Unexpected end of stream");
            }
            return data;
        }

        /// <summary>
        /// Same read path as Read, but returns the decoded bytes as they are; null means a missing
        /// file or any failure, which is logged.
        /// </summary>
        public byte[] ReadBinaryData(string key, bool readAsResource) {
            try {
                byte[] obj;
                //lectura del archivo guardado en disco
                Stream stream;
                if (readAsResource) {
                    //path to resource
                    var asset = (UnityEngine.TextAsset)UnityEngine.Resources.Load("Db/db-" + key);
                    // A missing resource leaves asset null, so this line throws and the catch
                    // returns null.
                    var assetData = System.Convert.FromBase64String(asset.text);
                    stream = new MemoryStream(assetData);
                } else {
                    string path = GetPath(key);
                    if (!File.Exists(path)) {
                        return null;
                    }
                    // Opened without sharing, so a file already open elsewhere fails to open and
                    // the read returns null.
                    stream = new BufferedStream(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None), 1024);
                }

                // Both streams are disposed once the array is read, before any further decoding.
                using (stream)
                using (var crstream = new XorStream(stream, _password)) {
                    obj = ReadSerializedByteArray(crstream);
                }
                return obj;
            } catch (System.Exception ex) {
                UnityEngine.Debug.LogException(ex);
                return null;
            }
        }


        /// <summary>
        /// Returns a fresh TE merged from the stored data; TE needs a public parameterless
        /// constructor for Activator. A missing file, bad data or a failed merge all return null.
        /// </summary>
        public TE Read(string key, bool readAsResource) {
            try {
                byte[] obj;
                //lectura del archivo guardado en disco
                Stream stream;
                if (readAsResource) {
                    //path to resource
                    var asset = (UnityEngine.TextAsset)UnityEngine.Resources.Load("Db/db-" + key);
                    var assetData = System.Convert.FromBase64String(asset.text);
                    stream = new MemoryStream(assetData);
                } else {
                    string path = GetPath(key);
                    if (!File.Exists(path)) {
                        return null;
                    }
                    stream = new BufferedStream(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None), 1024);
                }

                using (stream)
                using (var crstream = new XorStream(stream, _password)) {
                    obj = ReadSerializedByteArray(crstream);
                }
                SharedObject ret = SharedObject.deserialize(obj);
                var t = (TE)Activator.CreateInstance(typeof(TE));
                t.mergeWith(ret);
                return t;
            } catch (System.Exception ex) {
                UnityEngine.Debug.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Defaults to the Base64 .txt resource form, not the binary file that Read(key, false)
        /// looks for.
        /// </summary>
        public void Write(string key, SharedObject data) {
            Write(key, data, true);
        }

        /// <summary>
        /// Raw-bytes counterpart of Write, with the same output format, but it does not set the iOS
        /// no-backup flag.
        /// </summary>
        public void WriteBinaryData(string key, byte[] contentData, bool WriteAsResource) {
            try {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new VersionDeserializationBinder() };
                var ms = new MemoryStream(1024);
                using (var crstream = new XorStream(ms, _password)) {
                    formatter.Serialize(crstream, contentData);
                    crstream.Flush();
                    if (WriteAsResource) {
                        // GetBuffer can be longer than the data written, so only ms.Length bytes
                        // are copied or written.
                        var serialized = new byte[ms.Length];
                        Array.Copy(ms.GetBuffer(), serialized, ms.Length);
                        string str = Convert.ToBase64String(serialized);
                        // The resource form goes to the disk path plus .txt as one Base64 line;
                        // reading it back goes through Resources under Db/db-key, not through this
                        // path.
                        using (var saveStream = new StreamWriter(GetPath(key) + ".txt")) {
                            saveStream.WriteLine(str);
                            saveStream.Flush();
                        }
                    } else {
                        using (var saveStream = File.Open(GetPath(key), FileMode.Create, FileAccess.Write, FileShare.None)) {
                            var buffer = ms.GetBuffer();
                            saveStream.Write(buffer, 0, (int)ms.Length);
                            saveStream.Flush();
                        }
                    }
                }
            } catch (Exception ex) {
                UnityEngine.Debug.LogException(ex);
            }
        }

        public void Write(string key, SharedObject data, bool WriteAsResource) {
            try {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new VersionDeserializationBinder() };
                byte[] bytesToSave = data.serialize();
                var ms = new MemoryStream(1024);
                using (var crstream = new XorStream(ms, _password)) {
                    formatter.Serialize(crstream, bytesToSave);
                    crstream.Flush();

                    string pathUsed;
                    if (WriteAsResource) {
                        var serialized = new byte[ms.Length];
                        Array.Copy(ms.GetBuffer(), serialized, ms.Length);
                        string str = Convert.ToBase64String(serialized);
                        pathUsed = GetPath(key) + ".txt";
                        using (var saveStream = new StreamWriter(pathUsed)) {
                            saveStream.WriteLine(str);
                            saveStream.Flush();
                        }
                    } else {
                        pathUsed = GetPath(key);
                        using (var saveStream = File.Open(pathUsed, FileMode.Create, FileAccess.Write, FileShare.None)) {
                            var buffer = ms.GetBuffer();
                            saveStream.Write(buffer, 0, (int)ms.Length);
                            saveStream.Flush();
                        }
                    }

                    // On iOS the path just written, in either form, is passed to SetNoBackupFlag.
                    if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) {
                        ModelService.getInstance().SetNoBackupFlag(pathUsed);
                    }
                }
            } catch (Exception ex) {
                UnityEngine.Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Checks only the binary file path; .txt output and bundled resources are not seen.
        /// </summary>
        public bool ExistsFile(string key) {
            string path = GetPath(key);
            return File.Exists(path);
        }

        public void Remove(string key) {
            // Missing files are skipped, so a second Remove does nothing.
            if (ExistsFile(key)) {
                string path = GetPath(key);
                File.Delete(path);
            }
        }

        /// <summary>
        /// True only on Android, iOS and the macOS and Windows editors; every other platform
        /// reports false.
        /// </summary>
        public static bool canUsePersistence
        {
            get
            {
                switch (UnityEngine.Application.platform) {
                    case UnityEngine.RuntimePlatform.Android:
                    case UnityEngine.RuntimePlatform.IPhonePlayer:
                    case UnityEngine.RuntimePlatform.OSXEditor:
                    case UnityEngine.RuntimePlatform.WindowsEditor:
                        return true;
                    default:
                        return false;
                }
            }
        }
    }
}
