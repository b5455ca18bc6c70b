using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Architecture.Tests
{
    public class HelperTests : EngineTest
    {
        [Fact]
        public void CaseAlphaPathSequenceAndDiceRules()
        {
            Assert.True("Hello".ContainsEx("LL") && "Abc".EqualsEx("aBC"));
            Assert.False("Hello".ContainsAnyEx() || "Abc".EqualsEx(null) || "abc".EqualsAnyEx("ABC"));
            Assert.Equal(Path.Combine("a", "b"), PathEx.Combine("a", "/b"));
            Assert.Equal("b", PathEx.Combine(null, "b"));
            Assert.True(new Color(1, 1, 1, 0.995f).IsAlphaMax() && Color.white.GetColorWithNewAlpha(0).IsAlphaMin());
            Assert.False(new Color(1, 1, 1, 0.98f).IsAlphaMax() || new Color(0, 0, 0, 0.001f).IsAlphaMin());
            Assert.Equal(new[] { 1, 2 }, new[] { 1, 2, 3 }.TakeUntilIncluding(i => i == 2));
            Assert.True(new object[] { null, new ArgumentException() }.ContainsType<Exception>());
            Assert.DoesNotContain(Enumerable.Range(0, 300), _ => Randomizer.RollDicePass(0, 6) || Randomizer.RollD10Pass(0) ||
                                                                 !Randomizer.RollDicePass(6, 6) || !Randomizer.RollD10Pass(10));
        }

        [Fact]
        public void DestroyedObjectsCountAsNull()
        {
            var root = new GameObject("Root");
            var kids = new[] { new GameObject("A"), new GameObject("B") };
            foreach (var kid in kids) kid.transform.SetParent(root.transform);
            var console = root.GetOrAddComponent<L>();
            Assert.Same(console, root.transform.GetOrAddComponent<L>());

            root.transform.DestroyChildren();
            Object.Destroy(console);
            Frames.Step();
            Assert.True(kids[0].IsNull() && kids[1].IsNull() && console.IsNull());

            Assert.True(typeof(L).IsMonoBehaviour() && !typeof(Transform).IsMonoBehaviour());
            SortingLayer.SetLayers("Back", "Front");
            Assert.Equal(new[] { "Default", "Back", "Front" }, SortingLayerEx.GetAllLayerNames().Cast<string>());
        }

        [Fact]
        public void TokensAreRefreshedAndLinked()
        {
            var old = new CancellationTokenSource();
            var fresh = old.RefreshEx();
            var outer = new CancellationTokenSource();
            var linked = fresh.RefreshAndLinkWithEx(outer.Token);
            Assert.True(old.IsCancellationRequested && fresh.IsCancellationRequested && !linked.IsNullOrCanceled());
            outer.Cancel();
            Assert.True(linked.IsNullOrCanceled());
            var own = new CancellationTokenSource();
            var joined = TaskEx.RefreshAndLinkWith(ref own, new[] { new CancellationTokenSource().Token });
            own.Cancel();
            Assert.True(joined.IsCancellationRequested);

            var owner = new GameObject("Owner").AddComponent<L>();
            var mono = owner.LinkMonoTokenWithEx(default(CancellationToken));
            Object.Destroy(owner);
            Frames.Step();
            Assert.True(mono.IsNullOrCanceled());
            Assert.False(owner.LinkMonoTokenWithEx(default(CancellationToken)).IsNullOrCanceled());
            Assert.True(default(CancellationToken).IsNullOrCanceled());
        }

        [Fact]
        public void TextureScalesAndRoundTripsThroughJpg()
        {
            var src = new Texture2D(2, 2);
            src.SetPixels(new[] { Color.red, Color.green, Color.blue, Color.white });
            var big = TextureEx.Scaled(src, 4, 2);
            Assert.Null(RenderTexture.active);
            for (int i = 0; i < 8; i++) Assert.Equal(src.GetPixel(i % 4 / 2, i / 4), big.GetPixel(i % 4, i / 4));
            TextureEx.Scale(src, 1, 1);
            Assert.Null(RenderTexture.active);
            Assert.Equal((1, 1, Color.white), (src.width, src.height, src.GetPixel(0, 0)));

            var image = new Texture2D(8, 8);
            image.SetPixels(Enumerable.Repeat(new Color(0.8f, 0.2f, 0.4f, 1f), 64).ToArray());
            var back = TextureEx.DecodePreviewTexture(TextureEx.EncodeToJPGBase64(image));
            Assert.All(back.GetPixels(), c => Assert.Equal(0.2f, c.g, 0.05f));
            Assert.Null(TextureEx.DecodePreviewTexture(""));
            Assert.Null(TextureEx.DecodePreviewTexture("AQIDBA=="));
        }

        [Fact]
        public void FileBrowserIsAskedToShowAFolderOrSelectAFile()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs/explorer.exe"))) root = Path.GetDirectoryName(root);
            var (path, cwd) = (Environment.GetEnvironmentVariable("PATH"), Environment.CurrentDirectory);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs") + ":" + path);
            Environment.CurrentDirectory = Directory.CreateTempSubdirectory().FullName;
            try
            {
                Directory.CreateDirectory("Saves");
                foreach (var (platform, log, asked, seen) in new[]
                {
                    (RuntimePlatform.WindowsPlayer, "explorer.log", "Saves", "/root,Saves"),
                    (RuntimePlatform.WindowsPlayer, "explorer.log", "Saves/a.sav", "/select,Saves\\a.sav"),
                    (RuntimePlatform.LinuxPlayer, "xdg-open.log", "Saves", "Saves"),
                    (RuntimePlatform.LinuxEditor, "xdg-open.log", "Saves/a.sav", Path.GetFullPath("Saves")),
                })
                {
                    Application.platform = platform;
                    File.Delete(log);
                    ExplorerEx.OpenInExplorer(asked);
                    Assert.True(Frames.RunUntil(() => File.Exists(log)));
                    Assert.Equal(seen + "\n", File.ReadAllText(log));
                }
            }
            finally
            {
                Directory.Delete(Environment.CurrentDirectory, true);
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.CurrentDirectory = cwd;
            }
        }
    }
}
