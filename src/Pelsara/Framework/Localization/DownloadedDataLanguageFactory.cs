/*
 * Loads language tables from CSV files in a folder given at construction and turns them into
 * LanguageData. The path is built from the folder, the language name and a .csv extension. A
 * missing file, or a table with fewer than two rows or columns, gives null so callers can fall
 * back to another source.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using Pelsara.Framework.Helpers.CommaSeperatedValues;
using System.Collections.Generic;

namespace Pelsara.Framework.Localization
{


    public class DownloadedDataLanguageFactory : ILanguageDataFactory
    {

        /// <summary>
        /// Folder that FilePath puts in front of each file name; the parameterless constructor
        /// leaves it null.
        /// </summary>
        protected string prefix;
        public DownloadedDataLanguageFactory() { }

        public DownloadedDataLanguageFactory(string fileLocation)
        {
            prefix = fileLocation;
        }

        public LanguageData LoadLanguageData(string file)
        {
            string path = FilePath(file);
            if (!File.Exists(path))
            {
                return null;
            }
            StreamReader reader = File.OpenText(path);
            string text = reader.ReadToEnd();
            reader.Close();
            Debug.LogFormat("Localization file {0} read succesfully!", path);
            return ParseTextFile(text);
        }

        protected LanguageData ParseTextFile(string text)
        {
            // Row 0 is a header whose second cell names the language; each later row is a key and
            // a value.
            List<List<string>> csVdata = CsvUtility.Read(text);
            Dictionary<string, string> mapping = new Dictionary<string, string>();

            //Punt if table is empty
            if (csVdata.Count < 2 || csVdata[0].Count < 2)
            {
                return null;
            }

            //Get all the texts
            for (int i = 1; i < csVdata.Count; i++)
            {
                // Rows with any other cell count are skipped; keys are upper-cased, and a later
                // duplicate key overwrites an earlier one.
                if (csVdata[i].Count == 2)
                {
                    string key = csVdata[i][0];
                    key = key.ToUpper();
                    string value = csVdata[i][1];
                    mapping[key] = value;
                }
            }

            //We can pretty much ignore the first row and make a LanguageData from the currentMap
            LanguageData data = new LanguageData(csVdata[0][1]);
            data.SetMapping(mapping);
            return data;
        }

        private string FilePath(string file)
        {
            // For example, prefix "/data/localization" and file "english" give
            // "/data/localization/english.csv".
            return prefix + "/" + file + ".csv";
        }

        /// <summary>
        /// Asset loading is not supported by this factory; it returns null for any asset.
        /// </summary>
        public LanguageData LoadLanguageData(TextAsset asset)
        {
            return null;
        }
    }
}
