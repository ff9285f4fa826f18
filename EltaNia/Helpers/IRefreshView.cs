/*
 * Declares a view contract for refreshing conditions or custom values by name, and for Init.
 */
using Xamarin.Forms;

namespace EltaNia.Helpers
{
    public interface IRefreshView
    {
        void RefreshConditions(string name);
        void RefreshCustomValues(string name, object value);
        void Init();
    }
}
