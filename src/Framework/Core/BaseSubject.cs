/*
 * Keeps a duplicate-free list of observers and calls each one's OnNotify with a subject reference
 * and an optional argument. Observers receive either this object or the subject given to the
 * constructor, so a wrapping class can present itself as the sender. Notification walks a copied
 * array, so observers may register or unregister during a callback.
 */
using System;
using System.Collections.Generic;

public class BaseSubject : ISubject
{
    protected ISubject m_Subject;
    protected List<IObserver> m_ObserverList = new List<IObserver>();

    #region Constructor
    public BaseSubject()
    {
        m_Subject = this;
    }
    public BaseSubject(ISubject subject)
    {
        m_Subject = subject;
    }
    #endregion
    #region Public Methods
    public void RegisterObserver(IObserver observer)
    {
        if(!m_ObserverList.Contains(observer))
        {
            m_ObserverList.Add(observer);
        }
    }
    public void UnregisterObserver(IObserver observer)
    {
        if(m_ObserverList != null && m_ObserverList.Contains(observer))
        {
            m_ObserverList.Remove(observer);
        }
    }
    public virtual void NotifyObservers(object args = null)
    {
        IObserver[] observers = m_ObserverList == null ? new IObserver[0] : m_ObserverList.ToArray();
        for(int i = 0; i < observers.Length; ++i)
        {
            observers[i].OnNotify(m_Subject, args);
        }
    }
    #endregion

    ~BaseSubject()
    {
        m_Subject = null;
        m_ObserverList.Clear();
        m_ObserverList = null;
    }
}
