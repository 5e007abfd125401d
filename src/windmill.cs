/*
 * Exposes the functions of the native wmdnet.dll to managed callers through the Windmill class.
 * Each public method passes its arguments unchanged to a private static P/Invoke declaration and
 * returns the native result as is. The functions fall into graphics and frame work, resources,
 * sprite and animation drawing, lines, text, input, sound and development helpers. The class has
 * no fields, so any state behind these calls lives in the native library. COLOR is the one method
 * that computes its result in managed code: it packs four channel values into an int.
 */
using System.Runtime.InteropServices;

namespace WindmillEngine
{
    public class Windmill
    {
        /// <summary>
        /// Only the string-taking imports need CharSet.Unicode. SetLastError lets callers read the
        /// native error code through Marshal.GetLastWin32Error right after a call.
        /// </summary>
        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern void _GraphicsIni(int hWnd, int color);

        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern void _Work();

        /// <summary>
        /// With no MarshalAs attribute, a bool return from a DllImport is read as a 4-byte Win32
        /// BOOL. Any nonzero native value becomes true.
        /// </summary>
        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern bool _Resizing();

        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern void _ResourceIni();

        /// <summary>
        /// With CharSet.Unicode the string reaches native code as a pointer to null-terminated
        /// UTF-16 text. Imports further down that take no string are not affected by their CharSet
        /// setting.
        /// </summary>
        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _LoadRes(string resName);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _DeleteRes(string resName);

        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern void _SceneManagerIni(int Layer);

        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern void _SetViewport(int _x, int _y);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _DrawSprite(string fileName, int _x, int _y, int _layer, float _rotate, float scale, int Color);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _DrawSpriteF(string fileName, int _x, int _y, int _left, int _top, int _right, int _bottom, int _layer, float _r, float scale, int color);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int _CreateAnimation(string fileName, int _totalFrame, int _speed, int _FrameWidth, int _FrameWPSize, int _FrameHPSize, int _layer);

        /// <summary>
        /// The int array is passed as a pointer to its first element. The native side gets no
        /// length from the marshaler, only what the other arguments carry.
        /// </summary>
        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int _CreateAnimationEx(string fileName, int[] _AnimDesk, int _AnimNum, int _speed, int _FrameWidth, int _FrameWPSize, int _FrameHPSize, int _layer);

        /// <summary>
        /// Takes the int ID returned by _CreateAnimation or _CreateAnimationEx. Its bool result is
        /// marshaled as a 4-byte BOOL.
        /// </summary>
        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern bool _DrawSpriteA(int animID, int _x, int _y, int _layer, float _r, float scale, int Color);

        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern void _SetAnimation(int animID, int _AnimNum);

        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern void _ResetAnimation(int animID);

        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern void _SetAnimationSpeed(int animID, int _speed);

        [DllImport("wmdnet.dll", SetLastError = true)]
        private static extern void _DrawLine(int x1, int y1, int x2, int y2, float width, int layer, int color);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _TextIni(string fontName, string fontDesc, int fontSize);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _Print(string _text, int _x, int _y, float size, int layer, int Color);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _InputIni(int hInstance);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int _KeysCheck();

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool _KeyCheck(int key);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool _MouseLBPress();

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool _MouseRBPress();

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int _MouseMoveX();

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int _MouseMoveY();

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int _GetMouseX();

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int _GetMouseY();

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int _RollingMouse();

        //Sound
        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SoundEngineIni(int Gvard, bool EAX);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SetSoundListener(int _x, int _y);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SetSoundsVolume(float volume);

        /// <summary>
        /// Sound IDs are 64-bit values. In this class they come only from _SoundPlayEx and are
        /// passed back to the per-sound volume, stop, pause, restore and state calls.
        /// </summary>
        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SetSoundVolume(ulong _ID, float volume);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SoundPlay(string fileName, float volume, int _x, int _y, int _distMin, int _distMax);

        /// <summary>
        /// Unlike _SoundPlay, which returns nothing, this import returns a sound ID. Only sounds
        /// started this way can later be addressed one by one.
        /// </summary>
        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern ulong _SoundPlayEx(string fileName, float volume, int _x, int _y, int _distMin, int _distMax,
                            bool _loop, int _loopCount, int _loopPeriod, bool _random, int _randPercent);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SoundsStop();

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SoundStop(ulong _ID);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SoundsPause();

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SoundPause(ulong _ID);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SoundsRestore();

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _SoundRestore(ulong _ID);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool _GetSoundState(ulong _ID);

        //Develop Help
        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _DevelopHelp(bool fps);

        [DllImport("wmdnet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void _wmfLog(string text);

        /// <summary>
        /// The constructor sets nothing up. The externs are static, so every Windmill instance
        /// calls the same native functions.
        /// </summary>
        public Windmill()
        {
            
        }

        /// <summary>
        /// Forwards to the native call without checking the handle or the color. COLOR can build
        /// the packed color value.
        /// </summary>
        public void GraphicsIni(int hWnd, int color)
        {
            _GraphicsIni(hWnd, color);
        }

        public void Work()
        {
            _Work();
        }

        public bool Resizing()
        {
            // Returns the native BOOL as a C# bool. The class keeps no resize state of its own.
            return _Resizing();
        }

        //ResourceManager
        public void ResourceIni()
        {
            _ResourceIni();
        }

        public void LoadRes(string resName)
        {
            // The name string is marshaled fresh on each call. A null string reaches native code
            // as a null pointer.
            _LoadRes(resName);
        }

        public void DeleteRes(string resName)
        {
            _DeleteRes(resName);
        }

        //SceneManager
        public void SceneManagerIni(int Layer)
        {
            _SceneManagerIni(Layer);
        }

        public void SetViewport(int _x, int _y)
        {
            _SetViewport(_x, _y);
        }

        public void DrawSprite(string fileName, int _x, int _y, int _layer, float _rotate, float scale, int Color)
        {
            _DrawSprite(fileName, _x, _y, _layer, _rotate, scale, Color);
        }

        public void DrawSpriteF(string fileName, int _x, int _y, int _left, int _top, int _right, int _bottom, int _layer, float _r, float scale, int color)
        {
            _DrawSpriteF(fileName, _x, _y, _left, _top, _right, _bottom, _layer, _r, scale, color);
        }

        //CreateAnimation
        public int CreateAnimation(string fileName, int _totalFrame, int _speed, int _FrameWidth, int _FrameWPSize, int _FrameHPSize, int _layer)
        {
            // The returned int is the ID that DrawSpriteA, SetAnimation, ResetAnimation and
            // SetAnimationSpeed expect. Nothing here checks it before it is passed on.
            return _CreateAnimation(fileName, _totalFrame, _speed, _FrameWidth, _FrameWPSize, _FrameHPSize, _layer);
        }

        public int CreateAnimationEx(string fileName, int[] _AnimDesk, int _AnimNum, int _speed, int _FrameWidth, int _FrameWPSize, int _FrameHPSize, int _layer)
        {
            // The managed array is passed by reference to native memory for the duration of the
            // call only.
            return _CreateAnimationEx(fileName, _AnimDesk, _AnimNum, _speed, _FrameWidth, _FrameWPSize, _FrameHPSize, _layer);
        }

        public bool DrawSpriteA(int animID, int _x, int _y, int _layer, float _r, float scale, int Color)
        {
            return _DrawSpriteA(animID, _x, _y, _layer, _r, scale, Color);
        }

        public void SetAnimation(int animID, int _AnimNum)
        {
            _SetAnimation(animID, _AnimNum);
        }

        public void ResetAnimation(int animID)
        {
            _ResetAnimation(animID);
        }

        public void SetAnimationSpeed(int animID, int _speed)
        {
            _SetAnimationSpeed(animID, _speed);
        }

        //Line Manager
        public void DrawLine(int x1, int y1, int x2, int y2, float width, int layer, int color)
        {
            _DrawLine(x1, y1, x2, y2, width, layer, color);
        }

        //Text manager
        public void TextIni(string fontName, string fontDesc, int fontSize)
        {
            _TextIni(fontName, fontDesc, fontSize);
        }

        public void Print(string _text, int _x, int _y, float size, int layer, int Color)
        {
            _Print(_text, _x, _y, size, layer, Color);
        }

        //Input manager
        public void InputIni(int hInstance)
        {
            _InputIni(hInstance);
        }

        public int KeysCheck()
        {
            // Returns the native int without interpretation. KeyCheck below asks about one key
            // code and returns a bool.
            return _KeysCheck();
        }

        public bool KeyCheck(int key)
        {
            return _KeyCheck(key);
        }

        public bool MouseLBPress()
        {
            return _MouseLBPress();
        }

        public bool MouseRBPress()
        {
            return _MouseRBPress();
        }

        public int MouseMoveX()
        {
            // MouseMoveX and MouseMoveY return the raw native ints, as do GetMouseX and GetMouseY.
            // No scaling or clamping happens in managed code.
            return _MouseMoveX();
        }

        public int MouseMoveY()
        {
            return _MouseMoveY();
        }

        public int GetMouseX()
        {
            return _GetMouseX();
        }

        public int GetMouseY()
        {
            return _GetMouseY();
        }

        public int RollingMouse()
        {
            return _RollingMouse();
        }

        //Sound manager
        public void SoundEngineIni(int Gvard, bool EAX)
        {
            _SoundEngineIni(Gvard, EAX);
        }

        public void SetSoundListener(int _x, int _y)
        {
            _SetSoundListener(_x, _y);
        }

        public void SetSoundsVolume(float volume)
        {
            _SetSoundsVolume(volume);
        }

        public void SetSoundVolume(ulong _ID, float volume)
        {
            _SetSoundVolume(_ID, volume);
        }

        public void SoundPlay(string fileName, float volume, int _x, int _y, int _distMin, int _distMax)
        {
            _SoundPlay(fileName, volume, _x, _y, _distMin, _distMax);
        }

        public ulong SoundPlayEx(string fileName, float volume, int _x, int _y, int _distMin, int _distMax,
                            bool _loop, int _loopCount, int _loopPeriod, bool _random, int _randPercent)
        {
            // Keep the returned ID to stop, pause, restore, re-volume or query this sound later.
            return _SoundPlayEx(fileName, volume, _x, _y, _distMin, _distMax, _loop, _loopCount, _loopPeriod, _random, _randPercent);
        }

        public void SoundsStop()
        {
            _SoundsStop();
        }

        public void SoundStop(ulong _ID)
        {
            _SoundStop(_ID);
        }

        public void SoundsPause()
        {
            _SoundsPause();
        }

        public void SoundPause(ulong _ID)
        {
            _SoundPause(_ID);
        }

        public void SoundsRestore()
        {
            _SoundsRestore();
        }

        public void SoundRestore(ulong _ID)
        {
            _SoundRestore(_ID);
        }

        public bool GetSoundState(ulong _ID)
        {
            // The native BOOL is converted to a C# bool. Any nonzero value reads as true.
            return _GetSoundState(_ID);
        }

        //Develop Help
        public void DevelopHelp(bool fps)
        {
            _DevelopHelp(fps);
        }

        public void wmfLog(string text)
        {
            // The text goes to native code as UTF-16 with no formatting or null check here.
            _wmfLog(text);
        }

        /// <summary>
        /// Packs the channels as 0xAARRGGBB. Each argument is masked to its low 8 bits first, so
        /// values outside 0 to 255 wrap instead of spilling into the next channel. For example, r =
        /// 300 becomes 44 and r = 256 becomes 0.
        /// </summary>
        public int COLOR(int a, int r, int g, int b)
        {
            // Shifting alpha into the top byte can set the sign bit, and int shifts do not throw
            // on overflow. COLOR(255, 255, 0, 0) gives 0xFFFF0000, which is -65536 as an int, and
            // COLOR(128, 0, 0, 0) gives int.MinValue. Any alpha of 128 or more yields a negative
            // int.
            return (((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff));
        }
    }
}
