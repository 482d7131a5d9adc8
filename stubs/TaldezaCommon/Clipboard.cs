// Stand-in for TaldezaCommon's Clipboard: named data kept on the system clipboard.
namespace TALDEZA.Common
{
    public static class Clipboard
    {
        public static void SetData(string key, string data, bool copy)
        {
            var dataObject = new System.Windows.DataObject();
            dataObject.SetData(key, data);
            System.Windows.Clipboard.SetDataObject(dataObject, copy);
        }

        public static bool GetDataPresent(string key)
        {
            return System.Windows.Clipboard.ContainsData(key);
        }

        public static T GetData<T>(string key)
        {
            return System.Windows.Clipboard.GetData(key) is T value ? value : default(T);
        }
    }
}
