/*
 * Declares a single call that shows a feedback screen.
 */
namespace Dallenor.Impl
{
    public interface IHockeyApp
    {

        void ShowFeedback();
    }
}
