/*
 * Runs action items through ActionsExecutionController and checks the rules of a run. A Folder or
 * FolderPattern item is expanded into its files, and each file is reported before its folder. A
 * missing target counts as done, while a folder that still holds a file fails and stays pending.
 * TakeUndoneActions keeps only enabled failures, a child follows its parent's IsEnabled, loading
 * filters items by bitness, and the audio service stop is switched on only by an enabled audio
 * driver removal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Services;
using Xunit;

namespace GALNERARemovalTool.Tests
{
    /// <summary>
    /// The item kinds and the rules of a run, through ActionsExecutionController.
    /// </summary>
    public class ActionItemTests
    {
        [Fact]
        public void J11_FileFolderAndFolderPatternAreRemovedWithEachFolderAfterItsFiles()
        {
            using var box = new Sandbox();
            var file = box.File("f.txt");
            box.File("logs/a.log");
            box.File("cache-all/cache-1/x.bin");
            box.File("cache-all/cache-2/deep/y.bin");
            var kept = box.File("cache-all/keep/z.txt");
            // The pattern cache- with matchType Contains selects cache-1 and cache-2 under
            // cache-all but not keep, so z.txt must survive.
            var controller = box.Controller($"<File action=\"Remove\">{file}</File>" +
                $"<Folder action=\"Remove\">{box.PathOf("logs")}</Folder>" +
                $"<FolderPattern action=\"Remove\" pattern=\"cache-\" matchType=\"Contains\">{box.PathOf("cache-all")}</FolderPattern>");

            var done = new List<string>();
            controller.RunActions((item, success) => { Assert.True(success); done.Add(item.ToString()); });

            // Seven reports come in pairs plus one: f.txt; logs/a.log and logs; x.bin and cache-1;
            // deep/y.bin and cache-2. The deep folder inside cache-2 gets no report of its own.
            Assert.Equal(7, done.Count);
            foreach (var folder in new[] { "logs", "cache-all/cache-1", "cache-all/cache-2" })
            {
                Assert.False(Directory.Exists(box.PathOf(folder)));
                var at = done.IndexOf(box.PathOf(folder));
                // The separator is appended so the prefix test takes only paths inside the folder,
                // not a sibling whose name merely starts the same.
                Assert.Contains(done.Take(at), path => path.StartsWith(box.PathOf(folder) + Path.DirectorySeparatorChar));
                Assert.DoesNotContain(done.Skip(at), path => path.StartsWith(box.PathOf(folder) + Path.DirectorySeparatorChar));
            }
            Assert.True(File.Exists(kept));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void AFolderWithFilesLeftIsPendingWithThemAndAMissingTargetCountsAsDone()
        {
            using var box = new Sandbox();
            var left = box.File("data/left.txt");
            var gone = box.File("gone.txt");
            var controller = box.Controller($"<Folder action=\"Remove\">{box.PathOf("data")}</Folder><File action=\"Remove\">{gone}</File>");
            File.Delete(gone);

            // The file comes back once removed, as if something still writes it, so the folder
            // still holds it when its turn comes.
            var results = new List<bool>();
            controller.RunActions((item, success) =>
            {
                results.Add(success);
                if (item.ToString() == left)
                    box.File("data/left.txt");
            });

            // left.txt, expanded from the folder, succeeds first. The folder then fails because
            // the callback wrote left.txt back. gone.txt was already deleted, so it succeeds as a
            // missing target.
            Assert.Equal(new[] { true, false, true }, results);
            Assert.Equal(new[] { left }, controller.UnremovableFiles);
            Assert.True(controller.HasPendingActions);
        }

        [Fact]
        public void TakeUndoneActionsQueuesOnlyEnabledFailuresOnce()
        {
            using var box = new Sandbox();
            var controller = box.Controller($"<File action=\"Remove\">{box.File("a.txt")}</File>" +
                "<Application action=\"Stop\">off</Application><Application action=\"Stop\">on</Application>");
            controller.ActionItemList[1].IsEnabled = false;

            controller.RunActions();
            Assert.True(controller.HasPendingActions);
            // Of the three items, a.txt is removed and off is disabled, so on is the only enabled
            // failure left to queue.
            controller.TakeUndoneActions();

            Assert.Equal("on", Assert.Single(controller.ActionItemList).ToString());
            Assert.False(controller.HasPendingActions);
        }

        [Fact]
        public void AChildFollowsItsParentsIsEnabled()
        {
            using var box = new Sandbox();
            box.File("data/a.txt");
            var folder = new FolderItem { Path = box.PathOf("data") };
            // GetSubItems expands the folder into its one file. The second call in the last
            // assertion returns this same instance rather than a new one.
            var child = folder.GetSubItems().Single();

            child.IsEnabled = true;
            folder.IsEnabled = false;

            Assert.False(child.IsEnabled);
            Assert.Same(child, folder.GetSubItems().Single());
        }

        [Fact]
        public void LoadingKeepsItemsWithoutTargetOrForThisProcessBitness()
        {
            using var box = new Sandbox();
            var any = box.File("any.txt");
            var x64 = box.File("x64.txt");
            var x86 = box.File("x86.txt");
            var controller = box.Controller($"<File action=\"Remove\">{any}</File>" +
                $"<File action=\"Remove\" target=\"x64\">{x64}</File><File action=\"Remove\" target=\"x86\">{x86}</File>");

            // any has no target and stays. Of x64 and x86, only the one matching
            // Environment.Is64BitProcess is loaded, so a 64-bit run lists any and x64.
            Assert.Equal(new[] { any, Environment.Is64BitProcess ? x64 : x86 }, controller.ActionItemList.Select(item => item.ToString()));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheAudioServiceStopsOnlyWhenAnAudioRemovalIsEnabled(bool audioRemovalEnabled)
        {
            var controller = new ActionsExecutionController();
            // The stop item starts in the opposite state to the expected result, so the assertion
            // proves the method sets it both ways.
            var stop = new ServiceItem { Name = "VendorAudioService", Action = ActionType.Stop, IsEnabled = !audioRemovalEnabled };
            controller.ActionItemList.Add(stop);
            controller.ActionItemList.Add(new DriverItem { Name = "vendor.inf", Action = ActionType.Remove });
            controller.ActionItemList.Add(new DriverItem { Name = "VendorAudio.inf", Action = ActionType.Remove, IsEnabled = audioRemovalEnabled });

            // vendor.inf stays enabled in both cases, so only the VendorAudio.inf removal decides
            // whether the stop is switched on.
            controller.CheckAndTurnOnStopAudioService();

            Assert.Equal(audioRemovalEnabled, stop.IsEnabled);
        }
    }
}
