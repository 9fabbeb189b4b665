/*
 * Helpers for filling collections: AddRange appends items one by one, and ToObservableCollection
 * builds a new ObservableCollection from a sequence. Both treat a null source as empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AlleTia.Tasks
{
    public static class InterfaceExtensions
    {
        public static void AddRange<T>(this IList<T> collection, IEnumerable<T> items)
        {
            if (items != null)
                foreach (var item in items)
                    collection.Add(item);
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            var result = new ObservableCollection<T>();
            if (items != null)
                result.AddRange(items);
            return result;
        }
    }
}
