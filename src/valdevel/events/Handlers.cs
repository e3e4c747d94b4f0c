using System.Collections.Generic;
using SelveZa.db;

namespace SelveZa.valdevel.events
{
    /// <summary>
    /// Tells whether child belongs under parent (ValdevelFunction.Recursion builds trees with it).
    /// </summary>
    public delegate bool HaveEquel<T>(T parent, T child);

    /// <summary>
    /// One step of ValdevelFunction.Recursion; returning true ends the loop.
    /// </summary>
    public delegate bool RetureBoolHandler();

    /// <summary>
    /// Hands the children found for parent over to it.
    /// </summary>
    public delegate void SetChildren<T>(T parent, List<T> children);

    /// <summary>
    /// Parameterless callback (TaskThread work, init and stop).
    /// </summary>
    public delegate void VoidHandler();

    /// <summary>
    /// Receives a message text (TaskThread errors).
    /// </summary>
    public delegate void VoidStrHandler(string msg);

    /// <summary>
    /// Raised by YQueue when it stops.
    /// </summary>
    public delegate void YQeueEndHandler();

    /// <summary>
    /// Raised by YQueue for each item taken from the queue.
    /// </summary>
    public delegate void YQueueEventHandler<T>(T item);

    /// <summary>
    /// Event run after a data change (EventsManager); dict holds the event's settings.
    /// </summary>
    public interface IEvent
    {
        void Run(OrmDao orm, YMemberMappingCollection mcoll, object obj, YDict dict);
    }
}
