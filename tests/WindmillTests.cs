/*
 * Each Windmill call is checked by reading the lines it appends to wmdnet.log, and input is fed in
 * through wmdnet.input. Logged counts the log's lines before a block runs and returns only the
 * lines added, so a check does not depend on what earlier tests logged. Hold writes input items
 * and calls Work so they become the state held for that frame. It then deletes the file, so the
 * next Work holds nothing. Because every instance shares one native state, the tests avoid fixed
 * frame numbers and switch DevelopHelp back off.
 */
using System;
using System.IO;
using System.Linq;
using WindmillEngine;
using Xunit;

namespace WindmillEngine.Tests
{
    /// <summary>
    /// Every Windmill drives the one native state of the process, here the stand-in of
    /// stubs/wmdnet, so all the jobs stay in this class, whose tests xunit runs one at a time.
    /// </summary>
    public class WindmillTests
    {
        /// <summary>
        /// The log keeps growing across all the tests of a run.
        /// </summary>
        private const string Log = "wmdnet.log";
        /// <summary>
        /// Work reads this file only while it exists.
        /// </summary>
        private const string Input = "wmdnet.input";
        private readonly Windmill wm = new Windmill();
        /// <summary>
        /// This is opaque red, which the log writes as FFFF0000.
        /// </summary>
        private readonly int red;

        static WindmillTests()
        {
            // Leftovers from an earlier run are removed once, so the log starts empty and no stale
            // input is held; File.Delete does not throw when the file is missing.
            File.Delete(Log);
            File.Delete(Input);
        }

        public WindmillTests()
        {
            red = wm.COLOR(255, 255, 0, 0);
        }

        /// <summary>
        /// Runs the calls and returns the lines they added to wmdnet.log.
        /// </summary>
        private static string[] Logged(Action calls)
        {
            // A missing log counts as zero lines, so the first test to log still gets all of its
            // lines.
            int before = File.Exists(Log) ? File.ReadAllLines(Log).Length : 0;
            calls();
            return File.ReadAllLines(Log).Skip(before).ToArray();
        }

        /// <summary>
        /// Holds the items of wmdnet.input for the frame that Work starts.
        /// </summary>
        private void Hold(params string[] items)
        {
            File.WriteAllLines(Input, items);
            wm.Work();
            // Deleting the file right after Work means the next Work holds no input, which is why
            // KeysCheck drops to 0 after a plain Work.
            File.Delete(Input);
        }

        [Fact]
        public void ColorPacksArgbAndMasksEachChannel()
        {
            Assert.Equal(unchecked((int)0xFF102030), wm.COLOR(255, 16, 32, 48));
            // Each channel is masked to 8 bits: alpha 0, red 256 becomes 0, green -1 becomes 0xFF
            // and blue 0, which gives 0x0000FF00.
            Assert.Equal(0x0000FF00, wm.COLOR(0, 256, -1, 0));
        }

        [Fact]
        public void GraphicsCountsFramesAndReportsResizing()
        {
            string[] lines = Logged(() =>
            {
                wm.GraphicsIni(0, wm.COLOR(255, 16, 32, 48));
                wm.Work();
                wm.Work();
            });
            Assert.Equal("_GraphicsIni 0 FF102030", lines[0]);
            // The frame counter is shared with other tests that call Work, so only the step of one
            // between the two Work lines is checked, not a fixed value.
            int frame = int.Parse(lines[1].Split(' ')[1]);
            Assert.Equal("_Work " + (frame + 1), lines[2]);

            // Resizing reports true only for the frame whose Work saw the item, and the next Work
            // with no input clears it.
            Hold("resizing");
            Assert.True(wm.Resizing());
            wm.Work();
            Assert.False(wm.Resizing());
        }

        [Fact]
        public void ResourcesAreLoadedAndDeleted()
        {
            string[] lines = Logged(() =>
            {
                wm.ResourceIni();
                wm.LoadRes("level1.pak");
                wm.DeleteRes("level1.pak");
            });
            Assert.Equal(new[] { "_ResourceIni", "_LoadRes level1.pak", "_DeleteRes level1.pak" }, lines);
        }

        [Fact]
        public void SceneDrawsSprites()
        {
            string[] lines = Logged(() =>
            {
                wm.SceneManagerIni(4);
                wm.SetViewport(10, 20);
                // The non-ASCII name checks that text reaches the log unchanged.
                wm.DrawSprite("héros.png", 1, 2, 3, 0.5f, 2f, red);
                wm.DrawSpriteF("tiles.png", 1, 2, 0, 0, 16, 8, 2, 0f, 1.5f, red);
            });
            Assert.Equal(new[]
            {
                "_SceneManagerIni 4",
                "_SetViewport 10 20",
                "_DrawSprite héros.png 1 2 3 0.5 2 FFFF0000",
                "_DrawSpriteF tiles.png 1 2 0 0 16 8 2 0 1.5 FFFF0000",
            }, lines);
        }

        [Fact]
        public void AnimationStepsWrapsAndResets()
        {
            int id = wm.CreateAnimationEx("walk.png", new[] { 3, 2 }, 2, 10, 32, 4, 1, 2);
            Func<bool> draw = () => wm.DrawSpriteA(id, 5, 6, 2, 0.5f, 1.5f, red);
            string[] frames = Logged(() =>
            {
                for (int i = 0; i < 4; i++)
                {
                    Assert.True(draw());
                }
                wm.SetAnimation(id, 1);
                draw();
                draw();
                draw();
                wm.ResetAnimation(id);
                draw();
            }).Where(l => l.StartsWith("_DrawSpriteA")).ToArray();
            // Fields 2 and 3 of each line follow the id. The first field follows SetAnimation. The
            // second steps once per draw and wraps at that row's count in new[] { 3, 2 }. Row 0
            // gives 0, 1, 2, 0 and row 1 gives 0, 1, 0. ResetAnimation returns to frame 0 but
            // keeps row 1.
            Assert.Equal($"_DrawSpriteA {id} 0 0 5 6 2 0.5 1.5 FFFF0000", frames[0]);
            Assert.Equal(new[] { "0 0", "0 1", "0 2", "0 0", "1 0", "1 1", "1 0", "1 0" },
                frames.Select(l => string.Join(" ", l.Split(' ')[2..4])));
            // An id that was never created makes DrawSpriteA return false.
            Assert.False(wm.DrawSpriteA(id + 1000, 5, 6, 2, 0f, 1f, red));
        }

        [Fact]
        public void LineIsDrawn()
        {
            Assert.Equal(new[] { "_DrawLine 1 2 30 40 1.5 2 FFFF0000" }, Logged(() => wm.DrawLine(1, 2, 30, 40, 1.5f, 2, red)));
        }

        [Fact]
        public void TextIsPrinted()
        {
            string[] lines = Logged(() =>
            {
                wm.TextIni("Sans", "Bold", 12);
                wm.Print("Ветряк 風車 🌬", 10, 20, 1.5f, 3, red);
            });
            Assert.Equal(new[] { "_TextIni Sans Bold 12", "_Print Ветряк 風車 🌬 10 20 1.5 3 FFFF0000" }, lines);
        }

        [Fact]
        public void InputReportsHeldState()
        {
            wm.InputIni(0);
            // KeysCheck gives 65, the first of the two keys listed, while KeyCheck answers for any
            // held key. Move gives per-frame deltas, which can be negative.
            Hold("key 65", "key 17", "mouse 100 200", "move 5 -3", "wheel 2", "lb");
            Assert.Equal(65, wm.KeysCheck());
            Assert.True(wm.KeyCheck(17));
            Assert.False(wm.KeyCheck(18));
            Assert.True(wm.MouseLBPress());
            Assert.False(wm.MouseRBPress());
            Assert.Equal(100, wm.GetMouseX());
            Assert.Equal(200, wm.GetMouseY());
            Assert.Equal(5, wm.MouseMoveX());
            Assert.Equal(-3, wm.MouseMoveY());
            Assert.Equal(2, wm.RollingMouse());
            wm.Work();
            Assert.Equal(0, wm.KeysCheck());
        }

        [Fact]
        public void SoundsPlayPauseRestoreAndStop()
        {
            wm.SoundEngineIni(0, false);
            ulong first = wm.SoundPlayEx("wind.ogg", 1f, 0, 0, 1, 100, true, 0, 0, false, 0);
            ulong second = wm.SoundPlayEx("mill.ogg", 0.5f, 10, 0, 1, 100, false, 1, 0, true, 20);
            Assert.NotEqual(first, second);
            // Sound handles exceed uint.MaxValue, so they need all 64 bits of the ulong.
            Assert.True(first > uint.MaxValue && second > uint.MaxValue);
            wm.SoundPause(first);
            Assert.False(wm.GetSoundState(first));
            Assert.True(wm.GetSoundState(second));
            wm.SoundRestore(first);
            Assert.True(wm.GetSoundState(first));
            wm.SoundsPause();
            Assert.False(wm.GetSoundState(first) || wm.GetSoundState(second));
            wm.SoundsRestore();
            Assert.True(wm.GetSoundState(first) && wm.GetSoundState(second));
            wm.SoundStop(first);
            Assert.False(wm.GetSoundState(first));
            Assert.True(wm.GetSoundState(second));
            wm.SoundsStop();
            Assert.False(wm.GetSoundState(second));
        }

        [Fact]
        public void DevelopHelpLogsTextAndFps()
        {
            wm.DevelopHelp(true);
            string[] lines = Logged(() =>
            {
                wm.wmfLog("mill ready ✓");
                wm.Work();
                wm.Work();
            });
            // DevelopHelp is switched off before the asserts, so a failed check still leaves later
            // tests without the fps suffix.
            wm.DevelopHelp(false);
            Assert.Equal("_wmfLog mill ready ✓", lines[0]);
            // With DevelopHelp on, the second Work line must end in an fps figure with one decimal
            // digit.
            Assert.Matches(@"^_Work \d+ fps \d+\.\d$", lines[2]);
        }
    }
}
