/*
 * Holds all contact books and saves or loads them as one JSON file through AsyncFile. Its
 * constructor watches Books, so adding or removing a book or changing a book's properties marks
 * the current design dirty. Load never throws: any failure gives an empty manager.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO;
using System.Threading.Tasks;
using TALDEZA.Common;

namespace TALDEZA.TaldeTro.Contacts
{
    [Serializable]
    public class Manager
    {
        // Global config file json
        static string _GlobalConfigFile = "settings/contacts.json";

        ObservableCollectionWatcher<Book> _BookWatcher = new ObservableCollectionWatcher<Book>();
        ObservableCollection<Book> _Books = new ObservableCollection<Book>();
        public ObservableCollection<Book> Books
        {
            get { return _Books; }
            set { _Books = value; }
        }

        public Manager()
        {
            _BookWatcher.Collection = Books;
            _BookWatcher.CollectionChanged += (s, e) =>
                {
                    if (DesignSettings.Current != null)
                        DesignSettings.Current.IsDirty = true;
                };
            _BookWatcher.ItemChanged += (s, i, p) =>
                {
                    if (DesignSettings.Current != null)
                        DesignSettings.Current.IsDirty = true;
                };
        }

        // Save the file
        public async Task Save(AsyncFile asyncFile)
        {
            // The whole manager is written as UTF-8 JSON, whose content is its public Books list.
            string configString = JsonConvert.SerializeObject(this);
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(configString)))
            {
                // The stream is disposed only after the awaited save completes.
                await asyncFile.Save(ms, _GlobalConfigFile, "");
            }
        }

        public static async Task<Manager> Load(AsyncFile asyncFile)
        {
            // Returned unchanged if loading fails, so a missing file, bad JSON, an empty file or a
            // JSON null yields an empty manager instead of an exception or null.
            Manager manager = new Manager();
            try
            {
                // Any exception from opening, reading or parsing is caught below and discarded.
                using (Stream s = await asyncFile.Load(_GlobalConfigFile))
                {
                    StreamReader reader = new StreamReader(s);
                    string configString = await reader.ReadToEndAsync();
                    manager = JsonConvert.DeserializeObject<Manager>(configString) ?? manager;
                }
            }
            catch (Exception e)
            {
            }
            return manager;
        }
    }
}
