using System;
using System.Runtime.InteropServices;
using System.Media;

namespace Imps.Client.Mobile.Api.Notify
{
    public class PlaySoundApi
    {
        public const int Power_state_On = 65536;

        [DllImport("Coredll")]
        private static extern bool PlaySound(string pszSound, IntPtr hmod, PlaySoundFlags flags);

        public static bool PlaySoundWav(string wavFile)
        {
            // Requests the power-on state first so the sound can be heard when the device is idle.
            Win32Api.SetSystemPowerState(null, Power_state_On, 0);
            // SND_ASYNC returns at once and SND_NOWAIT gives up if the driver is busy. The result
            // only says whether playback started.
            return PlaySound(wavFile, IntPtr.Zero, PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_NOWAIT);
        }

        [Flags]
        public enum PlaySoundFlags : uint
        {
            SND_APPLICATION = 0x00000080,	// look for application specific association
            SND_ALIAS = 0x00010000,	// name is a registry alias
            SND_ALIAS_ID = 0x00110000,	// name is an alias ID of a WAVE resource
            SND_ASYNC = 0x00000001,	// play asynchronously
            SND_FILENAME = 0x00020000,	// name is a file name
            SND_LOOP = 0x00000008,	// loop the sound until next sndPlaySound
            SND_MEMORY = 0x00000004,	// pszSound points to a memory file
            SND_NODEFAULT = 0x00000002,	// don't use default sound
            SND_NOSTOP = 0x00000010,	// don't stop any currently playing sound
            SND_NOWAIT = 0x00002000,	// don't wait if the driver is busy
            SND_PURGE = 0x00000040,	// purge non-static events for task
            SND_RESOURCE = 0x00040004,   // name is a resource name or atom
            SND_SYNC = 0x00000000  // play synchronously (default)
        }
    }
}
