// Stand-in for the Rg.Plugins.Popup package: what the popup service offers the app, plus the
// stack of open popups, so that a host or a test can see which popups are showing.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>
        /// The open popups, the first pushed first and the one on top last.
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}
