/*
 * Keeps a table of known languages, each with a download url and a content hash, filled from
 * server startup data and from CSV assets bundled under Resources. SetLanguage resolves a name to
 * a table entry. If the hash stored in PlayerPrefs matches, or there is no url, it loads at once;
 * otherwise it downloads the CSV in a coroutine, writes it under persistentDataPath, stores the
 * hash and then loads. Loading tries the downloaded file, then the bundled asset, then the default
 * language.
 */
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using System;
using Pelsara.Mirage.UI.Windows;
using System.IO;
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Framework.TweakPanel;
using System.Collections.Generic;
using System.Linq;
using Promises;

namespace Pelsara.Framework.Localization
{
	[TweakableClass("General")]
    public class StormboundLocalizationService : LocalizationService
    {
        const string PREFS_PREFIX = "localization";
        const string PREFS_LANGUAGE = "PREFERRED_LANGUAGE";
        /// <summary>
        /// Format for the PlayerPrefs key holding the hash of the last saved download; "french"
        /// gives "LANGUAGE_french_HASH".
        /// </summary>
        const string PREFS_LANGURL = "LANGUAGE_{0}_HASH";

        ILanguageDataFactory downloadedFileFactory;
        ILanguageDataFactory fallbackFactory;
        /// <summary>
        /// Set only by Initialize; until then downloads run without a StatusWindow.
        /// </summary>
        bool initialized = false;

        [SerializeField]
        bool downloadInEditor = true;
        /// <summary>
        /// Language name to url and hash; SetLanguage only accepts names found here.
        /// </summary>
        Dictionary<string, LocalizationData> languageUrls = new Dictionary<string, LocalizationData>();

        /// <summary>
        /// Maps a lower-cased system language name to the table key used for it.
        /// </summary>
        Dictionary<string, string> systemLanguageMap = new Dictionary<string, string>() { { "chinese", "chinesetraditional" } };

        protected override void Awake()
        {
            // Reads from the same folder that WaitForRequest writes to.
            downloadedFileFactory = new DownloadedDataLanguageFactory(Application.persistentDataPath + "/localization");
            fallbackFactory = new LanguageDataFactory("Localization/");

            var localizationFolder = Application.persistentDataPath + "/localization";

            // The folder must exist before WaitForRequest creates files in it.
            if (!Directory.Exists(localizationFolder))
            {
                Directory.CreateDirectory(localizationFolder);
            }

            // The table must hold the bundled languages before InitializeService calls
            // SetLanguage.
            InitializeDefaultLanguages();
            InitializeService();
        }

        public void Initialize(ServerStartupData startupData)
        {
            if (startupData.Localization != null)
            {
                // Server entries replace the whole table; InitializeDefaultLanguages then adds
                // only the bundled languages the server did not list.
                languageUrls = startupData.Localization;
            }

            this.InitializeDefaultLanguages();
            InitializeService();

            this.initialized = true;
        }

        private void InitializeDefaultLanguages()
        {
            var assets = Resources.LoadAll<TextAsset>("Localization");

            MD5 md5Hasher = MD5.Create();
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < assets.Length; i++)
            {
                TextAsset asset = assets[i];

                // Bundled languages get an empty url, which SetLanguage treats as nothing to
                // download.
                if (!languageUrls.ContainsKey(asset.name))
                {
                    byte[] bytes = md5Hasher.ComputeHash(asset.bytes);

                    for (int j = 0; j < bytes.Length; j++)
                    {
                        // "x2" gives two lowercase hex digits per byte, so a 16-byte MD5 hash
                        // becomes 32 characters.
                        builder.Append(bytes[j].ToString("x2"));
                    }

                    LocalizationData data = new LocalizationData();
                    data.url = string.Empty;
                    data.hash = builder.ToString();

                    languageUrls.Add(assets[i].name, data);
                }

                // Cleared on every pass, including skipped assets, so no hash carries into the
                // next one.
                builder.Length = 0;
            }
        }

        public string[] GetLanguages()
        {
            return languageUrls.Keys.ToArray();
        }

        protected override void InitializeService(bool setDefaultLanguage = true)
        {

            // With no stored preference, the lower-cased system language is used, e.g.
            // SystemLanguage.French gives "french".
            string preferredLanguage = PlayerPrefs.GetString(PREFS_LANGUAGE, Application.systemLanguage.ToString().ToLower());
            Debug.Log("PreferredLanguage: " + preferredLanguage + "  System language: " + Application.systemLanguage.ToString().ToLower());
            if (setDefaultLanguage)
                SetLanguage(preferredLanguage);
        }

        public override void SetLanguage(string language)
        {
            if (systemLanguageMap.ContainsKey(language))
            {
                language = systemLanguageMap[language];
            }

            if (!languageUrls.ContainsKey(language))
            {
                // defaultLanguage must be a key in the table, or the lookup below throws.
                language = defaultLanguage;
            }

            LocalizationData data = languageUrls[language];
            string storedHash = PlayerPrefs.GetString(string.Format(PREFS_LANGURL, language), string.Empty);

            // A matching hash means the saved file is already current; an empty url means there is
            // nothing to download.
            if (storedHash == data.hash || string.IsNullOrEmpty(data.url))
            {
                OnLoadComplete(language);
                return;
            }

            var request = new WWW(data.url);

            // The download runs as a coroutine wrapped in a promise; OnLoadComplete runs when it
            // finishes.
            IPromise promise = Promise.Routine(WaitForRequest(language, data.hash, request));

            if (initialized)
            {
                StatusWindow.Show(promise);
            }

            // While downloading, if the current language is not valid, local data is loaded at
            // once; OnLoadComplete runs again once the download ends.
            if (!IsCurrentLanguageValid())
                OnLoadComplete(language);
        }

        void OnLoadComplete(string language)
        {
            // Sets the base class factory field to the downloaded-file factory before loading.
            dataFactory = downloadedFileFactory;

            LanguageData data = dataFactory.LoadLanguageData(language);

            if (data == null)
            {
                data = fallbackFactory.LoadLanguageData(language);
            }

            // The requested name is saved as preferred even when the default language ends up
            // loaded.
            PlayerPrefs.SetString(PREFS_LANGUAGE, language);

            if (data != null)
                SetLanguage(data);
            else
                SetLanguage(fallbackFactory.LoadLanguageData(defaultLanguage));
        }

        /// <summary>
        /// On error, it loads whatever local copy exists. On success, it overwrites the file, then
        /// records the hash and saves PlayerPrefs before loading, so the next start skips the
        /// download.
        /// </summary>
        IEnumerator WaitForRequest(string language, string hash, WWW request)
        {
            yield return request;

            if (!string.IsNullOrEmpty(request.error))
            {
                OnLoadComplete(language);
            }
            else
            {
                string path = Application.persistentDataPath + "/localization/" + language + ".csv";

                if (!File.Exists(path))
                {
                    FileStream fStream = File.Create(path);
                    TextWriter tw = new StreamWriter(fStream);

                    tw.Write(request.text);
                    tw.Close();
                }
                else if (File.Exists(path))
                {
                    TextWriter tw = new StreamWriter(path);

                    tw.Write(request.text);
                    tw.Close();
                }

                Debug.LogFormat("Localization {0} saved at {1}", language, path);

                PlayerPrefs.SetString(string.Format(PREFS_LANGURL, language), hash);
                PlayerPrefs.Save();

                OnLoadComplete(language);
            }
        }

        /// <summary>
        /// Non-French languages get plain digits. French groups thousands with spaces: 1234567
        /// gives groups "567", "234", "1", built into "1 234 567".
        /// </summary>
        public override string LocalizeNumber(int number)
        {
            if ( GetLanguage().ToUpper() != "FRENCH")
            {
                return number.ToString("0");
            }

            string parsed = string.Empty;

            while (number > 0)
            {
                parsed = (parsed.Length > 0 ? " " : string.Empty) + parsed;
                // Groups below the top one are padded to three digits, so 1005 gives "1 005".
                parsed = (number >= 1000 ? (number % 1000).ToString("000") : (number % 1000).ToString()) + parsed;
                number /= 1000;
            }

            // Zero or negative numbers skip the loop and print plainly, e.g. 0 gives "0" and -5
            // gives "-5".
            if (parsed == string.Empty)
            {
                parsed = number.ToString("0");
            }

            return parsed;
        }
    }
}
