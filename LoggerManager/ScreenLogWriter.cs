/*
 * Relays each entry to EntryLogged handlers on the calling thread; with no handlers, entries are
 * dropped.
 */
using System;
using LoggerManager.Models;

namespace LoggerManager
{
    public class ScreenLogWriter
    {
        public event Action<LogEntry>? EntryLogged;
        public void Log(LogEntry logEntry)
        {
            EntryLogged?.Invoke(logEntry);
        }
    }
}
