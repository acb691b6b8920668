/*
 * Accepts lines of output text and the text of a newly selected item.
 */
namespace WebApiDemoClient
{
    public interface IOutputViewModel
    {
        void WriteLine(string text);
        void SelectedItemChanged(string text);
    }
}
