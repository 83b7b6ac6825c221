namespace App.Core
{
    /// <summary>
    /// The owner a box wrapper was made for; the wrappers only keep it.
    /// </summary>
    internal sealed class BoxContext
    {
    }

    internal abstract class BoxBase
    {
        protected BoxBase(BoxContext context)
        {
            Context = context;
        }

        ~BoxBase() => Dispose(false);

        internal BoxContext Context { get; }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
