/*
 * Bundles two callbacks for reporting list changes: one moves an item from one position to
 * another, and the other shows or hides the item at a position.
 */
namespace Dallenor.ViewModels
{
    public class OrderCommand
    {
        public delegate void ChangeVisibility(int pos, bool visible);
        public delegate void Move(int from, int to);

        public Move MoveCallback { get; }
        public ChangeVisibility VisibilityCallback { get; }

        public OrderCommand(Move moveCallback, ChangeVisibility visibilityCallback)
        {
            MoveCallback = moveCallback;
            VisibilityCallback = visibilityCallback;
        }
    }
}
