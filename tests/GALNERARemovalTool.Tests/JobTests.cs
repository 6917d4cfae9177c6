/*
 * Drives the removal jobs end to end through the screen view models. RemovalInitScreenViewModel
 * builds the selection tree from a loaded profile, and its check boxes enable or disable action
 * items. RemovalProcessingScreenViewModel runs the enabled items and replaces its CurrentControl
 * with finished or retry controls when the run ends. Both screens share one
 * ActionsExecutionController, so the selection made on the first decides what the second removes.
 * TestHost counts screen requests and answers popups, and LogCapture collects the screen and user
 * log lines while the test polls with Wait.Until.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Services;
using GALNERARemovalToolLib.ViewModels;
using GALNERARemovalToolLib.ViewModels.Controls;
using LoggerManager;
using Xunit;

namespace GALNERARemovalTool.Tests
{
    /// <summary>
    /// The jobs, through the screens' models as the program joins them.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Wraps the paths as Remove file items in one group named All, the form most tests load.
        /// </summary>
        private static string Group(params string[] files) =>
            "<Group name=\"All\">" + string.Concat(files.Select(file => $"<File action=\"Remove\">{file}</File>")) + "</Group>";

        /// <summary>
        /// Starts the run of the running controls, as their view does, and waits until it hands
        /// over to the next controls.
        /// </summary>
        private static void RunCurrentControl(RemovalProcessingScreenViewModel screen)
        {
            var running = (ProcessControlButtonsViewModel)screen.CurrentControl;
            running.ProcessCommand.Execute(null);
            // ProcessCommand returns while the run goes on, so the test polls until CurrentControl
            // is replaced.
            Wait.Until(() => screen.CurrentControl != running);
        }

        /// <summary>
        /// Three files; Pause is pressed while the first is reported, so the run stops after the
        /// second.
        /// </summary>
        private static ProcessControlButtonsViewModel StartAndPause(Sandbox box, TestHost host,
            out RemovalProcessingScreenViewModel screen, out string[] files)
        {
            files = new[] { box.File("1.txt"), box.File("2.txt"), box.File("3.txt") };
            var processing = new RemovalProcessingScreenViewModel(box.Controller(Group(files)), host);
            var running = (ProcessControlButtonsViewModel)processing.CurrentControl;
            processing.ContextModel.PropertyChanged += (sender, e) =>
            {
                // Pause is pressed on each property change of the context model while
                // ProgressValue is under 50, which covers the report of the first of three items.
                if (processing.ContextModel.ProgressValue < 50)
                    running.PauseCommand.Execute(null);
            };
            running.ProcessCommand.Execute(null);
            // The run counts as held once Cancel is enabled; callers then find 2.txt removed and
            // 3.txt still there.
            Wait.Until(() => running.IsCancelEnabled);
            screen = processing;
            return running;
        }

        [Fact]
        public void J2_SelectionTreeHoldsOnlyFoundItemsAndPlaceholdersForEmptyGroups()
        {
            using var box = new Sandbox();
            var found = box.File("found.txt");
            // hidden-step is an Application item outside any group and gets no node, and
            // missing.txt is never created, so it gets none either.
            var screen = new RemovalInitScreenViewModel(box.Controller(
                "<Application action=\"Quit\">hidden-step</Application>" +
                Group(found, box.PathOf("missing.txt")).Replace("All", "Files") +
                "<Group name=\"Drivers\" />" +
                $"<Group name=\"Services\" emptyDataMsg=\"Nothing here\"><File action=\"Remove\">{box.PathOf("gone")}</File></Group>"),
                new TestHost());
            screen.Update();

            Assert.Equal(new[] { "Files", "Drivers", "Services" }, screen.Items.Select(node => node.Data.Name));
            Assert.Equal(found, Assert.Single(screen.Items[0].Children).Data.Name);
            Assert.True(screen.Items[0].IsChecked);
            // An empty group gets one disabled placeholder child whose text names the group, and
            // the group itself turns disabled.
            var placeholder = Assert.Single(screen.Items[1].Children);
            Assert.Equal("No Drivers found", placeholder.Data.Name);
            Assert.False(placeholder.IsEnabled);
            Assert.False(screen.Items[1].IsEnabled);
            Assert.Equal("Nothing here", Assert.Single(screen.Items[2].Children).Data.Name);
            Assert.Equal("Select the items to remove during cleanup", screen.Description);

            // A profile whose only group is empty switches the description to the nothing-found
            // text.
            var empty = new RemovalInitScreenViewModel(box.Controller("<Group name=\"Drivers\" />"), new TestHost());
            empty.Update();
            Assert.Equal("No components or data related to galneRa5 were found on your system", empty.Description);

            // An unchecked nested group with a checked group inside is partial, and so is its top group.
            var nested = new RemovalInitScreenViewModel(box.Controller("<Group name=\"Top\"><Group name=\"Off\" checked=\"false\">" +
                Group(found) + $"<File action=\"Remove\">{found}</File></Group></Group>"), new TestHost());
            nested.Update();
            // Children[0] is the group Off, and null is the partial state of the three-state
            // check.
            Assert.Null(nested.Items[0].Children[0].IsChecked);
            Assert.Null(nested.Items[0].IsChecked);
        }

        [Fact]
        public void J3_CheckingANodeSwitchesItsItemsAndTheParentsState()
        {
            using var box = new Sandbox();
            var controller = box.Controller(Group(box.File("a.txt"), box.File("b.txt")));
            var screen = new RemovalInitScreenViewModel(controller, new TestHost());
            screen.Update();
            var group = screen.Items[0];

            // The check box sets IsChecked, then runs its command.
            group.IsChecked = false;
            screen.CheckAction.Execute(group);
            Assert.All(group.Children, node => Assert.False(node.IsChecked));
            // Unchecking the group disables every action item under it, and with nothing selected
            // IsNoDataFound turns true.
            Assert.All(controller.ActionItemList, item => Assert.False(item.IsEnabled));
            Assert.True(screen.IsNoDataFound);

            group.Children[0].IsChecked = true;
            screen.CheckAction.Execute(group.Children[0]);
            // One of two children checked leaves the group partial, and only the first file item
            // is enabled.
            Assert.Null(group.IsChecked);
            Assert.Equal(new[] { true, false }, controller.ActionItemList.Select(item => item.IsEnabled));
            Assert.False(screen.IsNoDataFound);
        }

        [Fact]
        public void J5_RunRemovesTheItemsInOrderAndReportsEach()
        {
            using var box = new Sandbox();
            using var log = new LogCapture();
            var file = box.File("app.txt");
            var inFolder = new[] { box.File("data/1.txt"), box.File("data/sub/2.txt") };
            var link = box.File("app.lnk");
            var host = new TestHost();
            var controller = box.Controller("<Group name=\"All\">" +
                $"<File action=\"Remove\">{file}</File><Folder action=\"Remove\">{box.PathOf("data")}</Folder>" +
                $"<Shortcut action=\"Remove\">{link}</Shortcut></Group>");
            var selection = new RemovalInitScreenViewModel(controller, host);
            selection.Update();
            selection.ProcessCommand.Execute(null);
            // The selection's ProcessCommand asks the host once for the next screen. The test
            // builds that processing screen itself, with the same controller.
            Assert.Equal(1, host.NextScreenRequests);

            var screen = new RemovalProcessingScreenViewModel(controller, host);
            RunCurrentControl(screen);

            Assert.IsType<FinishedControlButtonViewModel>(screen.CurrentControl);
            Assert.Equal(100d, screen.ContextModel.ProgressValue);
            Assert.False(Directory.Exists(box.PathOf("data")));
            Assert.False(File.Exists(file) || File.Exists(link));
            var results = screen.ContextModel.ExecuteResults;
            // There are three file successes: app.txt plus the two files the folder expands into,
            // each counted under FileItem. The folder itself counts once under FolderItem.
            Assert.Equal(3, results[(typeof(FileItem), true)]);
            Assert.Equal(1, results[(typeof(FolderItem), true)]);
            Assert.Equal(1, results[(typeof(ShortcutItem), true)]);
            Assert.Equal(0, results[(typeof(FileItem), false)]);

            // Null lines are dropped because a break line reaches the screen as null.
            var lines = log.Screen.Where(line => line != null).ToList();
            Assert.Equal($"Removing file {file} - Success", lines[0]);
            // The two files inside data may be reported in either order, so both sides are sorted
            // before comparing.
            Assert.Equal(inFolder.Select(path => $"Removing file {path} - Success").OrderBy(line => line),
                lines.Skip(1).Take(2).OrderBy(line => line));
            Assert.Equal($"Removing folder {box.PathOf("data")} - Success", lines[3]);
            Assert.Equal($"Removing shortcut {link} - Success", lines[4]);
            // The user log wraps the screen lines with a start line and an end line, and gives
            // each one an [INFO] prefix.
            Assert.Equal(new[] { "Cleanup Started" }.Concat(lines.Select(line => "[INFO] " + line)).Append("Cleanup completed"),
                log.UserLog());
        }

        [Fact]
        public void J6_PauseHoldsTheRunBetweenItemsUntilResume()
        {
            using var box = new Sandbox();
            var running = StartAndPause(box, new TestHost(), out var screen, out var files);

            Assert.False(File.Exists(files[1]));
            Assert.True(File.Exists(files[2]));
            Assert.Same(running, screen.CurrentControl);

            // Resume continues with the third file, and the run then hands over to the next
            // controls.
            running.ResumeCommand.Execute(null);
            Wait.Until(() => screen.CurrentControl != running);
            Assert.All(files, file => Assert.False(File.Exists(file)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void J7_CancelPopupConfirmedStopsTheRunDeclinedResumesIt(bool confirm)
        {
            using var box = new Sandbox();
            var host = new TestHost();
            var running = StartAndPause(box, host, out var screen, out var files);

            running.ShowPopupCommand.Execute(null);
            // The host answers the popup opened by ShowPopupCommand with the theory value.
            host.PopupResult(confirm);
            Wait.Until(() => screen.CurrentControl != running);

            Assert.IsType<FinishedControlButtonViewModel>(screen.CurrentControl);
            // Both answers end on the finished controls. A confirmed cancel leaves 3.txt in place,
            // while a declined one lets the run resume and remove it.
            Assert.Equal(confirm, File.Exists(files[2]));
        }

        [Fact]
        public void J8_RetryRunsOnlyTheFailedAction()
        {
            using var box = new Sandbox();
            using var log = new LogCapture();
            var file = box.File("a.txt");
            var controller = box.Controller("<Group name=\"All\">" +
                $"<File action=\"Remove\">{file}</File><Application action=\"Stop\">no-such-app</Application></Group>");
            var screen = new RemovalProcessingScreenViewModel(controller, new TestHost());

            RunCurrentControl(screen);
            // A failed application stop leads to the retry controls, not the finished ones.
            var retry = Assert.IsType<TaskActionButtonsViewModel>(screen.CurrentControl);
            Assert.Contains("Cleanup completed", log.UserLog());

            // a.txt is written again before Retry, so its survival shows the retry ran only the
            // failed application item.
            box.File("a.txt");
            retry.RetryCommand.Execute(null);
            RunCurrentControl(screen);

            Assert.True(File.Exists(file));
            // The controller's list now holds just the retried item.
            Assert.IsType<ApplicationItem>(Assert.Single(controller.ActionItemList));
            Assert.IsType<TaskActionButtonsViewModel>(screen.CurrentControl);

            // Locked files are listed in the summary even when no program holding them is found.
            screen.ContextModel.UnremovableFiles.Add(file);
            // Building the retry controls writes each unremovable file as a [W] line to the
            // library's dev log, found here by its file name pattern.
            new TaskActionButtonsViewModel(screen);
            Assert.Contains(Directory.GetFiles(LoggerHandler.BuildLogDir(), "GALNERARemovalToolLib_*.log").SelectMany(File.ReadAllLines),
                line => line.Contains("[W]") && line.EndsWith(file));
        }

        [Fact]
        public void J9_AServiceNotRemovedEndsOnTheFinishedControlsThatLogAndGoBackToSelection()
        {
            using var box = new Sandbox();
            using var log = new LogCapture();
            var host = new TestHost();
            var file = box.File("a.txt");
            var controller = box.Controller(Group(file));
            // The service is added after loading, outside the All group.
            controller.ActionItemList.Add(new ServiceItem { Name = "no-such-service", Action = ActionType.Remove });
            var screen = new RemovalProcessingScreenViewModel(controller, host);

            RunCurrentControl(screen);

            // A failed service removal sets HasError and ends on the finished controls, unlike the
            // application failure in J8, which ends on the retry controls.
            Assert.True(screen.HasError);
            var finished = Assert.IsType<FinishedControlButtonViewModel>(screen.CurrentControl);
            Assert.Equal(new[] { "Cleanup Started", $"[INFO] Removing file {file} - Success",
                "[WARNING] Removing service no-such-service - Failed", "Cleanup completed" }, log.UserLog());
            finished.BackToStartCommand.Execute(null);
            Assert.Equal(1, host.NextScreenRequests);

            // The fresh selection screen drops the service left pending, so the new run removes what it lists.
            box.File("a.txt");
            var selection = new RemovalInitScreenViewModel(controller, host);
            selection.Update();
            selection.ProcessCommand.Execute(null);
            RunCurrentControl(new RemovalProcessingScreenViewModel(controller, host));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void J14_ProfileLoadsFromAFileAndAFailedLoadKeepsThePreviousList()
        {
            using var box = new Sandbox();
            var profile = box.PathOf("profile.xml");
            File.WriteAllText(profile, "<Actions>" + Group(box.File("a.txt")) + "</Actions>");
            var controller = new ActionsExecutionController();

            controller.LoadPredefinedActions(profile);
            // The group All is flattened: ActionItemList holds the file item while ActionList
            // keeps the group.
            var loaded = Assert.IsType<FileItem>(Assert.Single(controller.ActionItemList));
            // A missing profile file and malformed XML each fail to load and leave both lists as
            // they were.
            controller.LoadPredefinedActions(box.PathOf("missing.xml"));
            controller.LoadPredefinedActionsFromString("<Actions><File>");

            Assert.Same(loaded, Assert.Single(controller.ActionItemList));
            Assert.Equal("All", Assert.IsType<GroupActionItem>(Assert.Single(controller.ActionList.ActionItems)).Name);
        }

        [Fact]
        public void ShippedProfileHoldsTheHiddenStepsAndOneGroupPerKind()
        {
            // CleanAction.xml is read from the test's working folder.
            using var stream = File.OpenRead("CleanAction.xml");
            var items = ((Actions)new XmlSerializer(typeof(Actions)).Deserialize(stream)!).ActionItems;

            Assert.Equal(ActionType.Quit, Assert.IsType<ApplicationItem>(items[0]).Action);
            Assert.Equal(ActionType.Stop, Assert.IsType<ServiceItem>(items[1]).Action);
            // The two leading items, an application Quit and a service Stop, are both marked not
            // visible.
            Assert.All(items.Take(2), item => Assert.False(item.IsVisibled));
            var groups = items.Skip(2).Cast<GroupActionItem>().ToList();
            // Distinct().Single() fails if a group mixes item kinds, so each of the five groups
            // holds one kind, in the order listed.
            Assert.Equal(new[] { typeof(ServiceItem), typeof(DriverItem), typeof(RegistryItem), typeof(FolderItem), typeof(ShortcutItem) },
                groups.Select(group => group.Children.Select(child => child.GetType()).Distinct().Single()));
            // The fourth group, the folders, holds at least one install folder.
            Assert.Contains(groups[3].Children, child => ((FolderItem)child).IsInstallFolder);
        }
    }
}
