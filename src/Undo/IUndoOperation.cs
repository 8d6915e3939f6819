namespace CybeDor.Undo
{
    /// <summary>
    /// A step that can be reversed. Undo carries out the reverse of the recorded step and
    /// returns the step that reverses it again.
    /// </summary>
    public interface IUndoOperation
    {
        IUndoOperation Undo();
    }
}
