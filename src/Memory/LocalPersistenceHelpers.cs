/*
 * Typed readers over Net.ObjectVar that turn a field whose getter returns null into a
 * FormatException. LoadList rebuilds child collections from a flat list of records linked by type
 * and parent-id fields, and hands each match to a caller-supplied LoadItem.
 */
using System;
using System.Collections.Generic;


namespace Memory
{
    public sealed class LocalPersistenceHelpers<T>
    {
        /// <summary>
        /// Receives the whole list as well as the matching record, so it can call LoadList again
        /// for that record's own children.
        /// </summary>
        public delegate T LoadItem(
            Net.ObjectVar itemToLoad,
            System.Collections.Generic.IList<Net.ObjectVar> allItems);

        public static int LoadIntField(Net.ObjectVar ov, 
                                       string key) {
            var parsedInt = ov.getInteger(key);
            if (parsedInt == null) {
                throw new System.FormatException();
            }
            return parsedInt.Value;
        }

        public static string LoadStringField(Net.ObjectVar ov,
            string key) {
            var retVal = ov.getString(key);
            if (retVal == null) {
                throw new System.FormatException();
            }
            return retVal;
        }

        public static bool LoadBoolField(Net.ObjectVar ov,
            string key) {
            var parsedInt = ov.getBoolean(key);
            if (parsedInt == null) {
                throw new System.FormatException();
            }
            return parsedInt.Value;
        }

        public static T LoadEnum(Net.ObjectVar ov, string key) {
            var elementTypeAsString = LocalPersistenceHelpers<T>.LoadStringField(ov, key);

            // IsDefined matches declared names exactly, so a differently cased name or a numeric
            // string is rejected here rather than parsed; T must be an enum type or this call
            // throws.
            if (!Enum.IsDefined(typeof(T), elementTypeAsString))
                throw new FormatException();

            return (T) Enum.Parse(typeof (T), elementTypeAsString);
        }

        public static System.Collections.Generic.List<T> LoadList(
            System.Collections.Generic.IList<Net.ObjectVar> data, 
            string type, 
            string parentId, 
            LoadItem loadItem) {

            var actualList = new List<T>();

            foreach (var ov in data) {
                // A record missing either field yields null and is skipped; matches keep their
                // order in data, and a null type or parentId throws.
                if (type.Equals(ov.getString("_t")) && 
                        parentId.Equals(ov.getString("_p"))) {

                    var loadedNode = loadItem(ov, data);
                    actualList.Add(loadedNode);
                }
            }

            return actualList;
        }

    }
}
