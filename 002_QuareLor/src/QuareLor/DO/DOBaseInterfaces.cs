namespace QuareLor.DO
{
    /// <summary>Data objects whose Set, Clear, Inc, Dec, Unlimited and Verify take a password.</summary>
    public interface IDOBase : IDataObject, IDOSettable, IDOClearable, IDOIncrementable, IDODecrementable, IDOUnlimitable, IDOVerifiable
    {
    }

    public interface IDOPartialBase : IDataObject
    {
    }

    /// <summary>Data objects whose Set, Inc and Unlimited are signed by the distributor.</summary>
    public interface ICDOBase : IDataObject, ICDOSettable, ICDOIncrementable, ICDOUnlimitable
    {
    }

    public interface INumberOfDays : IDOIntPartialBase, IDOIncrementable, IDODecrementable, IDOVerifiable
    {
    }

    public interface IExpirationDateRelative : INumberOfDays
    {
    }
}
