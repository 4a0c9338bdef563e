/* Stands in for Windows' winmm.dll MIDI-in functions that GetWindowsDevice imports; stand-in kits report hits through winmm_stub_hit. */
#include <stdint.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_ALLOCATED 4
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_INVALFLAG 10
#define CALLBACK_TYPEMASK 0x00070000
#define CALLBACK_FUNCTION 0x00030000
#define MIM_OPEN 0x3C1
#define MIM_CLOSE 0x3C2
#define MIM_DATA 0x3C3
#define MAX_DEVICES 64

typedef void (*MidiInProc)(void *hMidiIn, unsigned int wMsg, uintptr_t dwInstance, uintptr_t dwParam1, uintptr_t dwParam2);

/* One slot per device; an open device's handle is its slot's address, as winmm's handles are opaque pointers. */
static struct device { int open, started; MidiInProc proc; uintptr_t instance; } devices[MAX_DEVICES];
static int device_count = 1;

static struct device *from_handle(void *h)
{
    struct device *d = h;
    return d >= devices && d < devices + device_count && d->open ? d : 0;
}

static void notify(struct device *d, unsigned int msg, uintptr_t p1)
{
    if (d->proc) d->proc(d, msg, d->instance, p1, 0);
}

unsigned int midiInGetNumDevs(void) { return device_count; }

unsigned int midiInOpen(void **phMidiIn, unsigned int uDeviceID, uintptr_t dwCallback, uintptr_t dwInstance, unsigned int fdwOpen)
{
    struct device *d;
    *phMidiIn = 0;
    if (uDeviceID >= (unsigned int)device_count) return MMSYSERR_BADDEVICEID;
    d = devices + uDeviceID;
    if ((fdwOpen & CALLBACK_TYPEMASK) != CALLBACK_FUNCTION && (fdwOpen & CALLBACK_TYPEMASK) != 0) return MMSYSERR_INVALFLAG;
    if (d->open) return MMSYSERR_ALLOCATED;   /* a MIDI-in device is opened by one client at a time */
    d->open = 1;
    d->started = 0;
    d->proc = (fdwOpen & CALLBACK_TYPEMASK) == CALLBACK_FUNCTION ? (MidiInProc)dwCallback : 0;
    d->instance = dwInstance;
    *phMidiIn = d;
    notify(d, MIM_OPEN, 0);
    return MMSYSERR_NOERROR;
}

unsigned int midiInStart(void *hMidiIn)
{
    struct device *d = from_handle(hMidiIn);
    if (!d) return MMSYSERR_INVALHANDLE;
    d->started = 1;
    return MMSYSERR_NOERROR;
}

unsigned int midiInStop(void *hMidiIn)
{
    struct device *d = from_handle(hMidiIn);
    if (!d) return MMSYSERR_INVALHANDLE;
    d->started = 0;
    return MMSYSERR_NOERROR;
}

unsigned int midiInClose(void *hMidiIn)
{
    struct device *d = from_handle(hMidiIn);
    if (!d) return MMSYSERR_INVALHANDLE;
    notify(d, MIM_CLOSE, 0);
    d->open = d->started = 0;
    d->proc = 0;
    return MMSYSERR_NOERROR;
}

/* Sets how many MIDI-in devices there are (1..MAX_DEVICES); every device starts closed. */
void winmm_stub_set_devices(int n)
{
    int i;
    device_count = n < 1 ? 1 : n > MAX_DEVICES ? MAX_DEVICES : n;
    for (i = 0; i < MAX_DEVICES; i++) devices[i].open = devices[i].started = 0, devices[i].proc = 0;
}

/* A hit on a kit: note-on, channel 10 (status 0x99), delivered as MIM_DATA on the caller's thread.
   Returns MMSYSERR_BADDEVICEID for no such device, MMSYSERR_INVALHANDLE if it is not open and started. */
int winmm_stub_hit(int device, int note, int velocity)
{
    struct device *d;
    if (device < 0 || device >= device_count) return MMSYSERR_BADDEVICEID;
    d = devices + device;
    if (!d->open || !d->started) return MMSYSERR_INVALHANDLE;
    notify(d, MIM_DATA, 0x99u | (unsigned int)(note & 0x7F) << 8 | (unsigned int)(velocity & 0x7F) << 16);
    return MMSYSERR_NOERROR;
}
