/*
 * Gives the shared code its platform settings through IConfig: where the database lives and a way
 * to end the app.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using bAccessPhone.Interfaces;
using bAccessPhone.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(Config))]
namespace bAccessPhone.Droid
{
    class Config : IConfig
    {
        string directorioDB;

        public string DirectorioDB
        {
            get
            {
                // The personal folder path is looked up on the first read and reused afterwards.
                if (string.IsNullOrEmpty(directorioDB))
                {
                    directorioDB = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
                return directorioDB;
            }
        }

        public void Close_app()
        {
            // Ends the app's own process at once, without any orderly shutdown.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }


    }
}
