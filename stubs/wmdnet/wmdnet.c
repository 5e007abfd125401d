/*
 * Stand-in for wmdnet.dll, the native engine that src/windmill.cs imports. It renders and plays
 * nothing: it keeps the state that the calls set, answers from it, and appends one line a call
 * that sets state or draws to wmdnet.log in the working directory. Held input is read from
 * wmdnet.input in the working directory, one item a line: key CODE, mouse X Y, move DX DY,
 * wheel N, lb, rb, resizing. Its tables hold 64 animations and 256 sounds.
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

#define MAX_KEYS 64
#define MAX_ANIMS 64
#define MAX_SEQS 16
#define MAX_SOUNDS 256
#define SOUND_BASE (1ULL << 32)

enum { STOPPED, PLAYING, PAUSED };

static FILE *logFile;
static int frame, showFps;
static double lastTime;

static struct
{
    int keys[MAX_KEYS], keyCount, x, y, dx, dy, wheel, lb, rb, resizing;
} input;

static struct
{
    int frames[MAX_SEQS], seq, frame, speed;
} anims[MAX_ANIMS + 1];
static int animCount;

static int sounds[MAX_SOUNDS + 1];
static int soundCount;

static void put(const char *format, ...)
{
    va_list args;
    if (!logFile)
    {
        logFile = fopen("wmdnet.log", "w");
    }
    va_start(args, format);
    vfprintf(logFile, format, args);
    va_end(args);
}

/* Writes " " and the UTF-16 string as UTF-8. */
static void text(const uint16_t *s)
{
    static const int lead[] = { 0, 0xC0, 0xE0, 0xF0 };
    put(" ");
    for (; *s; s++)
    {
        uint32_t c = *s;
        int n = c < 0x80 ? 0 : c < 0x800 ? 1 : 2;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
            n = 3;
        }
        fputc(lead[n] | c >> 6 * n, logFile);
        while (n--)
        {
            fputc(0x80 | (c >> 6 * n & 0x3F), logFile);
        }
    }
}

static void end(void)
{
    put("\n");
    fflush(logFile);
}

static void readInput(void)
{
    char line[128], word[16];
    FILE *f = fopen("wmdnet.input", "r");
    memset(&input, 0, sizeof input);
    while (f && fgets(line, sizeof line, f))
    {
        int a = 0, b = 0;
        if (sscanf(line, "%15s %d %d", word, &a, &b) < 1)
        {
            continue;
        }
        if (!strcmp(word, "key") && input.keyCount < MAX_KEYS)
        {
            input.keys[input.keyCount++] = a;
        }
        else if (!strcmp(word, "mouse"))
        {
            input.x = a;
            input.y = b;
        }
        else if (!strcmp(word, "move"))
        {
            input.dx = a;
            input.dy = b;
        }
        else if (!strcmp(word, "wheel"))
        {
            input.wheel = a;
        }
        else
        {
            input.lb |= !strcmp(word, "lb");
            input.rb |= !strcmp(word, "rb");
            input.resizing |= !strcmp(word, "resizing");
        }
    }
    if (f)
    {
        fclose(f);
    }
}

/* Graphics */
void _GraphicsIni(int hWnd, int color)
{
    put("_GraphicsIni %d %08X", hWnd, (unsigned)color);
    end();
}

void _Work(void)
{
    struct timespec t;
    double now;
    clock_gettime(CLOCK_MONOTONIC, &t);
    now = t.tv_sec + t.tv_nsec / 1e9;
    put("_Work %d", ++frame);
    if (showFps && frame > 1)
    {
        put(" fps %.1f", 1 / (now - lastTime));
    }
    end();
    lastTime = now;
    readInput();
}

int _Resizing(void)
{
    return input.resizing;
}

/* Resources */
void _ResourceIni(void)
{
    put("_ResourceIni");
    end();
}

void _LoadRes(const uint16_t *resName)
{
    put("_LoadRes");
    text(resName);
    end();
}

void _DeleteRes(const uint16_t *resName)
{
    put("_DeleteRes");
    text(resName);
    end();
}

/* Scene */
void _SceneManagerIni(int layer)
{
    put("_SceneManagerIni %d", layer);
    end();
}

void _SetViewport(int x, int y)
{
    put("_SetViewport %d %d", x, y);
    end();
}

void _DrawSprite(const uint16_t *fileName, int x, int y, int layer, float rotate, float scale, int color)
{
    put("_DrawSprite");
    text(fileName);
    put(" %d %d %d %g %g %08X", x, y, layer, rotate, scale, (unsigned)color);
    end();
}

void _DrawSpriteF(const uint16_t *fileName, int x, int y, int left, int top, int right, int bottom,
                  int layer, float r, float scale, int color)
{
    put("_DrawSpriteF");
    text(fileName);
    put(" %d %d %d %d %d %d %d %g %g %08X", x, y, left, top, right, bottom, layer, r, scale, (unsigned)color);
    end();
}

/* Animations */
static int newAnimation(const int *frames, int count, int speed)
{
    int id = ++animCount, i;
    for (i = 0; i < count && i < MAX_SEQS; i++)
    {
        anims[id].frames[i] = frames[i];
    }
    anims[id].speed = speed;
    return id;
}

int _CreateAnimation(const uint16_t *fileName, int totalFrame, int speed, int frameWidth,
                     int frameWPSize, int frameHPSize, int layer)
{
    int id = newAnimation(&totalFrame, 1, speed);
    put("_CreateAnimation");
    text(fileName);
    put(" %d %d %d %d %d %d = %d", totalFrame, speed, frameWidth, frameWPSize, frameHPSize, layer, id);
    end();
    return id;
}

int _CreateAnimationEx(const uint16_t *fileName, const int *animDesk, int animNum, int speed,
                       int frameWidth, int frameWPSize, int frameHPSize, int layer)
{
    int id = newAnimation(animDesk, animNum, speed), i;
    put("_CreateAnimationEx");
    text(fileName);
    for (i = 0; i < animNum; i++)
    {
        put(i ? ",%d" : " %d", animDesk[i]);
    }
    put(" %d %d %d %d %d %d = %d", animNum, speed, frameWidth, frameWPSize, frameHPSize, layer, id);
    end();
    return id;
}

int _DrawSpriteA(int animID, int x, int y, int layer, float r, float scale, int color)
{
    if (animID < 1 || animID > animCount)
    {
        return 0;
    }
    put("_DrawSpriteA %d %d %d %d %d %d %g %g %08X", animID, anims[animID].seq, anims[animID].frame,
        x, y, layer, r, scale, (unsigned)color);
    end();
    anims[animID].frame++;
    if (anims[animID].frame >= anims[animID].frames[anims[animID].seq])
    {
        anims[animID].frame = 0;
    }
    return 1;
}

void _SetAnimation(int animID, int animNum)
{
    put("_SetAnimation %d %d", animID, animNum);
    end();
    anims[animID].seq = animNum;
    anims[animID].frame = 0;
}

void _ResetAnimation(int animID)
{
    put("_ResetAnimation %d", animID);
    end();
    anims[animID].frame = 0;
}

void _SetAnimationSpeed(int animID, int speed)
{
    put("_SetAnimationSpeed %d %d", animID, speed);
    end();
    anims[animID].speed = speed;
}

/* Lines and text */
void _DrawLine(int x1, int y1, int x2, int y2, float width, int layer, int color)
{
    put("_DrawLine %d %d %d %d %g %d %08X", x1, y1, x2, y2, width, layer, (unsigned)color);
    end();
}

void _TextIni(const uint16_t *fontName, const uint16_t *fontDesc, int fontSize)
{
    put("_TextIni");
    text(fontName);
    text(fontDesc);
    put(" %d", fontSize);
    end();
}

void _Print(const uint16_t *s, int x, int y, float size, int layer, int color)
{
    put("_Print");
    text(s);
    put(" %d %d %g %d %08X", x, y, size, layer, (unsigned)color);
    end();
}

/* Input */
void _InputIni(int hInstance)
{
    put("_InputIni %d", hInstance);
    end();
    readInput();
}

int _KeysCheck(void)
{
    return input.keyCount ? input.keys[0] : 0;
}

int _KeyCheck(int key)
{
    int i;
    for (i = 0; i < input.keyCount; i++)
    {
        if (input.keys[i] == key)
        {
            return 1;
        }
    }
    return 0;
}

int _MouseLBPress(void) { return input.lb; }
int _MouseRBPress(void) { return input.rb; }
int _MouseMoveX(void) { return input.dx; }
int _MouseMoveY(void) { return input.dy; }
int _GetMouseX(void) { return input.x; }
int _GetMouseY(void) { return input.y; }
int _RollingMouse(void) { return input.wheel; }

/* Sound */
void _SoundEngineIni(int gvard, int eax)
{
    put("_SoundEngineIni %d %d", gvard, eax);
    end();
}

void _SetSoundListener(int x, int y)
{
    put("_SetSoundListener %d %d", x, y);
    end();
}

void _SetSoundsVolume(float volume)
{
    put("_SetSoundsVolume %g", volume);
    end();
}

void _SetSoundVolume(unsigned long long id, float volume)
{
    put("_SetSoundVolume %llu %g", id, volume);
    end();
}

void _SoundPlay(const uint16_t *fileName, float volume, int x, int y, int distMin, int distMax)
{
    put("_SoundPlay");
    text(fileName);
    put(" %g %d %d %d %d", volume, x, y, distMin, distMax);
    end();
}

unsigned long long _SoundPlayEx(const uint16_t *fileName, float volume, int x, int y, int distMin, int distMax,
                                int loop, int loopCount, int loopPeriod, int random, int randPercent)
{
    unsigned long long id = SOUND_BASE + ++soundCount;
    put("_SoundPlayEx");
    text(fileName);
    put(" %g %d %d %d %d %d %d %d %d %d = %llu", volume, x, y, distMin, distMax, loop, loopCount,
        loopPeriod, random, randPercent, id);
    end();
    if (soundCount <= MAX_SOUNDS)
    {
        sounds[soundCount] = PLAYING;
    }
    return id;
}

/* Moves sound id (0 for all) from state `from` (-1 for any) to state `to`. */
static void change(const char *name, unsigned long long id, int from, int to)
{
    int i;
    put(id ? "%s %llu" : "%s", name, id);
    end();
    for (i = 1; i <= MAX_SOUNDS; i++)
    {
        if ((!id || id == SOUND_BASE + i) && (from < 0 || sounds[i] == from))
        {
            sounds[i] = to;
        }
    }
}

void _SoundsStop(void) { change("_SoundsStop", 0, -1, STOPPED); }
void _SoundStop(unsigned long long id) { change("_SoundStop", id, -1, STOPPED); }
void _SoundsPause(void) { change("_SoundsPause", 0, PLAYING, PAUSED); }
void _SoundPause(unsigned long long id) { change("_SoundPause", id, PLAYING, PAUSED); }
void _SoundsRestore(void) { change("_SoundsRestore", 0, PAUSED, PLAYING); }
void _SoundRestore(unsigned long long id) { change("_SoundRestore", id, PAUSED, PLAYING); }

int _GetSoundState(unsigned long long id)
{
    unsigned long long n = id - SOUND_BASE;
    return n >= 1 && n <= MAX_SOUNDS && sounds[n] == PLAYING;
}

/* Developer help */
void _DevelopHelp(int fps)
{
    put("_DevelopHelp %d", fps);
    end();
    showFps = fps;
}

void _wmfLog(const uint16_t *s)
{
    put("_wmfLog");
    text(s);
    end();
}
