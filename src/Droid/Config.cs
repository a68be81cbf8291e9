using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Java.Lang;
using Java.Nio;
using Java.Security;
using Java.Security.Cert;
using Java.Text;
using Java.Util;
using bAccessPhone.Interfaces;
using bAccessPhone.Droid;

namespace bAccessPhone.Droid
{
    class Config : IConfig
    {
        string directorioDB;

        public string DirectorioDB
        {
            get
            {
                // The path is resolved once and cached for later reads.
                if (string.IsNullOrEmpty(directorioDB))
                {
                    // On Xamarin.Android, Personal maps to the app's private internal files
                    // directory.
                    directorioDB = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
                return directorioDB;
            }
        }

        public void Close_app()
        {
            // Killing its own pid ends the process at once, and no activity lifecycle callbacks
            // run.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }


    }
}
