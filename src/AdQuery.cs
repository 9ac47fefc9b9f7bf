public class AdQuery
{
    /// <summary>
    /// A plain query starts done, so waiting on it never blocks. Only subclasses that show
    /// something clear it.
    /// </summary>
    protected bool _isDone = true;
    public AdQuery()
    {

    }

    public virtual bool IsDone
    {
        get { return _isDone; }
        set { _isDone = value; }
    }

    // mark the query as failed or complete and done.
    protected virtual void Finish()
    {
        _isDone = true;
    }

    public virtual void Hide()
    {
        _isDone = true;
    }
}
