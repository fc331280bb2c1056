using UnityEngine;

public abstract class SingletonComponent : SubjectObserver
{
    /// <summary>
    /// Initialize method will contain the required initialization on Awake.
    /// </summary>
    protected abstract void Initialize();

    /// <summary>
    /// Clear method will contain the required clean up on OnDestroy
    /// </summary>
    public abstract void Clear();

    protected SingletonComponent()
        : base()
    {
    }

    /// <summary>
    /// Initialize runs from Awake, so subclasses that override Awake must call base.Awake.
    /// </summary>
    protected virtual void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// The base teardown runs before Clear, so Clear executes after the observer cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Clear();
    }
}
