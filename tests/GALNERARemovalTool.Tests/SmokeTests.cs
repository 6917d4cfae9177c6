using System.IO;
using System.Linq;
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Services;
using Xunit;

namespace GALNERARemovalTool.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Loads()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(dir, "a", "sub"));
            File.WriteAllText(Path.Combine(dir, "a", "f.txt"), "x");
            File.WriteAllText(Path.Combine(dir, "a", "sub", "g.txt"), "x");
            Directory.CreateDirectory(Path.Combine(dir, "patA"));
            var xml = $@"<Actions><Group name=""G""><Folder action=""Remove"">{dir}/a</Folder><FolderPattern action=""Remove"" pattern=""pat"" matchType=""Contains"">{dir}</FolderPattern></Group></Actions>";
            var c = new ActionsExecutionController { ProfileContent = xml };
            c.LoadPredefinedActionsFromString();
            Assert.Equal(1, c.ActionList.ActionItems.Count);
            System.Console.WriteLine(string.Join("\n", c.ActionItemList.Select(i => i.GetType().Name + " " + i.ToString)));

        }
    }
}
