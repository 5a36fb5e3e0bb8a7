namespace Foundation.Interfaces
{
    /// <summary>
    /// A screen that decides what its pane does when the user closes it.
    /// </summary>
    public interface IInterceptClose
    {
        WaysToDisappear WhatToDoOnClose { get; }
    }
}
