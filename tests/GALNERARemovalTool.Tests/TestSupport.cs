/*
 * Test helpers: a host that stands in for navigation and popups, a temporary-folder sandbox that
 * turns a profile fragment into a loaded controller, a capture of LogWriter's screen entries and
 * user log, and a polling wait. LogCapture points the process-wide LogWriter at a unique
 * namespace, so each test reads back only its own user log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Services;
using GALNERARemovalToolLib.ViewModels;
using GALNERARemovalToolLib.Views;
using LoggerManager;
using Xunit;

// LogWriter is one instance per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALNERARemovalTool.Tests
{
    /// <summary>
    /// Stands where MainWindow and MainWindowsViewModel stand: counts navigation requests and
    /// shows the cancel popup by keeping its callback.
    /// </summary>
    public class TestHost : BaseViewModel, INavigationManager, IViewManager, IView
    {
        /// <summary>
        /// Being its own view manager lets view models built on this host reach the popup and quit
        /// calls below.
        /// </summary>
        public TestHost() => ViewManager = this;

        public int NextScreenRequests { get; private set; }
        public Action<bool> PopupResult { get; private set; }

        public Task RequestNextScreen() { NextScreenRequests++; return Task.CompletedTask; }
        public Task RequestPreviousScreen() => Task.CompletedTask;
        public Task QuitApp() => Task.CompletedTask;
        public void Show() { }

        /// <summary>
        /// Keeps the callback instead of showing anything, so a test answers the popup by invoking
        /// PopupResult with true or false; the returned view's Show does nothing.
        /// </summary>
        public IView GetCancelProcessPopupView(object model, PopupContent popupContent, Action<bool> action)
        {
            PopupResult = action;
            return this;
        }
    }

    /// <summary>
    /// A temporary folder with files, and a profile over them.
    /// </summary>
    public sealed class Sandbox : IDisposable
    {
        public string Root { get; } = Directory.CreateTempSubdirectory("removal-").FullName;

        public string File(string relativePath)
        {
            var path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            System.IO.File.WriteAllText(path, "x");
            return path;
        }

        public string PathOf(string relativePath) => Path.Combine(Root, relativePath);

        public ActionsExecutionController Controller(string actionsXml)
        {
            // The fragment is wrapped in the Actions root element, so callers pass only item
            // elements such as "<Folder>path</Folder>".
            var controller = new ActionsExecutionController { ProfileContent = $"<Actions>{actionsXml}</Actions>" };
            controller.LoadPredefinedActionsFromString();
            return controller;
        }

        public void Dispose() => Directory.Delete(Root, true);
    }

    /// <summary>
    /// Collects what LogWriter sends to the screen and writes to a user log of its own.
    /// </summary>
    public sealed class LogCapture : IDisposable
    {
        /// <summary>
        /// A new GUID per capture makes the log file name unique, which UserLog's SingleOrDefault
        /// relies on.
        /// </summary>
        private readonly string _namespace = "test-" + Guid.NewGuid().ToString("N");
        public List<string> Screen { get; } = new List<string>();

        public LogCapture()
        {
            LogWriter.Instance.LogNamespace = _namespace;
            LogWriter.Instance.ScreenLogWriter.EntryLogged += OnEntry;
        }

        private void OnEntry(LoggerManager.Models.LogEntry entry)
        {
            lock (Screen) Screen.Add(entry.Message);
        }

        public string[] UserLog()
        {
            // Returns an empty array when no log file exists yet; Substring(24) drops the
            // 23-character timestamp and the space after it.
            var file = Directory.GetFiles(LoggerHandler.BuildLogDir(), _namespace + "_*.log").SingleOrDefault();
            // Each line starts with "yyyy-MM-dd HH:mm:ss:fff ".
            return file == null ? Array.Empty<string>() : System.IO.File.ReadAllLines(file).Select(line => line.Substring(24)).ToArray();
        }

        /// <summary>
        /// Unsubscribes so later tests' screen entries stay out of this list; the namespace stays
        /// as set.
        /// </summary>
        public void Dispose() => LogWriter.Instance.ScreenLogWriter.EntryLogged -= OnEntry;
    }

    public static class Wait
    {
        public static void Until(Func<bool> condition)
        {
            // Polls every 10 ms and fails the test with "timed out" once 20 seconds pass without
            // the condition holding.
            var deadline = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                Thread.Sleep(10);
            }
        }
    }
}
