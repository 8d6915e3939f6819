/*
 * Keeps undo steps in push order and undoes the newest one.
 */
using System.Collections.Generic;

namespace CybeDor.Undo
{
    public class UndoStack : List<IUndoOperation>
    {
        public IUndoOperation UndoOne()
        {
            IUndoOperation retVal = null;

            int topIndex = this.Count - 1;
            // An empty stack returns null instead of throwing.
            if (topIndex >= 0)
            {
                // The result is the inverse step, which the caller can keep for redo.
                retVal = this[topIndex].Undo();
                this.RemoveAt(topIndex);
            }

            return retVal;
        }
    }
}
