/*
 * Lets container pages run a child page's appearing and disappearing work explicitly, as async
 * tasks.
 */
using System.Threading.Tasks;

namespace TalkApp2BothNew.Interfaces
{
    /// <summary>
    /// 供外部呼叫頁面載入/退出時用來執行特定任務的方法，由於TabbedPage等等容器中的OnAppearing/OnDisappearing不會執行，必須統一呼叫
    /// </summary>
    interface IViewAppearing
    {
        Task OnAppearingAsync();
        Task OnDisappearingAsync();
    }
}
