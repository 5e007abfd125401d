/*
 * Every subsystem is set up on one Windmill before the loop starts. Each pass then reads input
 * first, queues drawing and any sound, and ends the frame with Work. Only after that does it print
 * what it read.
 */
using System;

namespace WindmillEngine.Example
{
    /// <summary>
    /// Runs three frames of a small scene: a cursor sprite at the mouse, the turning sails, a line
    /// and a caption, with a creak played on a left click.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Windmill wm = new Windmill();
            // COLOR packs alpha, red, green and blue into one ARGB int, so 255, 255, 255, 255
            // gives 0xFFFFFFFF, opaque white.
            int white = wm.COLOR(255, 255, 255, 255);
            wm.GraphicsIni(0, wm.COLOR(255, 40, 80, 160));
            wm.ResourceIni();
            wm.LoadRes("windmill.pak");
            wm.SceneManagerIni(2);
            wm.TextIni("Sans", "Regular", 16);
            wm.InputIni(0);
            wm.SoundEngineIni(0, false);
            // DrawSpriteA takes the returned id, and each draw of it steps the animation by one
            // frame.
            int sails = wm.CreateAnimationEx("sails.png", new[] { 4, 2 }, 2, 10, 64, 4, 2, 1);
            // Until the first click, creak stays 0, and the printed sound state is queried with
            // that value.
            ulong creak = 0;
            for (int frame = 1; frame <= 3; frame++)
            {
                int key = wm.KeysCheck();
                int x = wm.GetMouseX(), y = wm.GetMouseY();
                int dx = wm.MouseMoveX(), dy = wm.MouseMoveY();
                bool click = wm.MouseLBPress();
                wm.DrawSprite("cursor.png", x, y, 1, 0f, 1f, white);
                wm.DrawSpriteA(sails, 320, 240, 0, 0f, 1f, white);
                wm.DrawLine(0, 400, 640, 400, 2f, 0, white);
                wm.Print("Frame " + frame, 10, 10, 1f, 1, white);
                if (click)
                {
                    // creak holds only the handle of the latest sound started, so an earlier creak
                    // can no longer be queried.
                    creak = wm.SoundPlayEx("creak.ogg", 1f, x, y, 1, 500, false, 1, 0, false, 0);
                }
                // Work closes the frame, so the input read at the top of the next pass comes after
                // it.
                wm.Work();
                Console.WriteLine($"frame {frame}: key {key}, mouse {x},{y} moved {dx},{dy}, left button {click}, sound playing {wm.GetSoundState(creak)}");
            }
            // This stops every sound still playing, including a creak started on the last frame.
            wm.SoundsStop();
        }
    }
}
