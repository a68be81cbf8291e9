/*
 * Plays short sound cues for the app's IAudio interface, registered with the Xamarin.Forms
 * dependency service. Each Play method creates a MediaPlayer from a raw resource, starts it,
 * blocks the calling thread for the clip's length and then releases the player, so a call returns
 * only after the sound ends. PlayNO and PlayPE can also vibrate for 500 ms while their sound
 * plays. The _mediaPlayer field is replaced on every call and released before the method returns.
 */
using System.Threading;
using Android.Media;
using bAccessPhone.Interfaces;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(bAccessPhone.Droid.AudioService))]
namespace bAccessPhone.Droid
{
    public class AudioService : IAudio
    {
        MediaPlayer _mediaPlayer;		
        
        public void PlaySI()
        {
            _mediaPlayer = MediaPlayer.Create(Application.Context, Resource.Raw.sound);
            _mediaPlayer.Start();
            // Duration is in milliseconds; sleeping that long keeps the player alive until the
            // clip ends, since releasing earlier would cut the sound off.
            System.Threading.Thread.Sleep(_mediaPlayer.Duration);
            _mediaPlayer.Release();
        }

        public void PlayNO(bool bVibrate)
        {
            _mediaPlayer = MediaPlayer.Create(Application.Context, Resource.Raw.ERR1);
            _mediaPlayer.Start();
            if (bVibrate)
            {
                // The vibration starts and the Vibrator wrapper is disposed at once; the sound
                // keeps playing during the 500 ms buzz.
                using (var vibrator = (Android.OS.Vibrator)
                                    Android.App.Application.Context.GetSystemService(Android.Content.Context.VibratorService))                                
                {
                    vibrator.Vibrate(500);
                }
            }
            System.Threading.Thread.Sleep(_mediaPlayer.Duration);
            _mediaPlayer.Release();
        }

        public void PlayPE(bool bVibrate)
        {
            _mediaPlayer = MediaPlayer.Create(Application.Context, Resource.Raw.ERR3);
            _mediaPlayer.Start();
            if (bVibrate)
            {
                using (var vibrator = (Android.OS.Vibrator)
                                    Android.App.Application.Context.GetSystemService(Android.Content.Context.VibratorService))
                {
                    vibrator.Vibrate(500);
                }
            }
            System.Threading.Thread.Sleep(_mediaPlayer.Duration);
            _mediaPlayer.Release();
        }

        public void PlayES()
        {
            _mediaPlayer = MediaPlayer.Create(Application.Context, Resource.Raw.ERR0);
            _mediaPlayer.Start();
            System.Threading.Thread.Sleep(_mediaPlayer.Duration);
            _mediaPlayer.Release();
        }


        public void PlayOF()
        {
            _mediaPlayer = MediaPlayer.Create(Application.Context, Resource.Raw.ERR2);
            _mediaPlayer.Start();
            System.Threading.Thread.Sleep(_mediaPlayer.Duration);
            _mediaPlayer.Release();
        }
    }
} 
