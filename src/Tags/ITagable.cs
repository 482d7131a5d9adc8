using System.Collections.ObjectModel;

namespace TALDEZA.TaldeTro.Tags
{
    public interface ITagable
    {
        ObservableCollection<Tag> Tags { get; }
    }
}
