/*
 * Keeps a running integer total in field "usradd" under the database key "c_offd". The total is
 * cached in a static field and written to the database only when persistence is available.
 */
using System;

namespace Bean
{
    public static class OfflineAdditionalData
    {
        private const string OFFLINE_DATA_KEY = "c_offd";

        /// <summary>
        /// A value of -1 marks the cache as not loaded yet; Get loads it on first use.
        /// </summary>
        private static int _accumulatedData = -1;
        
        public static int Get()
        {
            if (_accumulatedData == -1)
            {
                // When persistence is off or nothing is stored, the total starts at 0 through
                // Reset, which also writes that 0 when it can.
                if (Memory.DatabasePersistence<Net.SharedObject>.canUsePersistence && Memory.Database<Net.SharedObject>.Instance.Exists(OFFLINE_DATA_KEY))
                {
                    _accumulatedData = Memory.Database<Net.SharedObject>.Instance.Get(OFFLINE_DATA_KEY, false).ObjectVar.getNotNullInteger("usradd");
                }
                else
                {
                    Reset();
                }
            }

            return _accumulatedData;
        }

        /// <summary>
        /// Reads through Get first so the stored value is loaded before adding; adding 5 to a
        /// stored 10 saves 15.
        /// </summary>
        public static void Add(int dataToAdd)
        {
            SaveAccumulatedData(dataToAdd + Get());
        }

        public static void Reset()
        {
            SaveAccumulatedData(0);
        }

        private static void SaveAccumulatedData(int accumulatedData)
        {
			Net.SharedObject currencyData = new Net.SharedObject();
			currencyData.ObjectVar.set ("usradd", accumulatedData);

			if(Memory.DatabasePersistence<Net.SharedObject>.canUsePersistence)
			{
				Memory.Database<Net.SharedObject>.Instance.Put(OFFLINE_DATA_KEY, currencyData, false);
			}

            _accumulatedData = accumulatedData;
        }
    }
}
