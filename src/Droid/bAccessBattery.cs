/*
 * Reports battery charge, status and power source for the app's IBattery interface, registered
 * with the Xamarin.Forms dependency service. Each property reads the latest battery-changed
 * broadcast on its own, so values taken from separate properties can come from slightly different
 * moments. Android codes are turned into the app's BatteryStatus and PowerSource enums, and any
 * exception is rethrown unchanged to the caller.
 */
using Android.Content;
using Android.OS;
using Android.App;
using System;
using bAccessPhone.Interfaces;
using BatteryStatus = bAccessPhone.Interfaces.BatteryStatus;

[assembly: Xamarin.Forms.Dependency(typeof(bAccessPhone.Droid.bAccessBattery))]
namespace bAccessPhone.Droid
{
    public class bAccessBattery : IBattery
    {
        public int RemainingChargePercent
        {
            get
            {
                try
                {
                    // register receiver that gets battery broadcast
                    using (var filter = new IntentFilter(Intent.ActionBatteryChanged))
                    {
                        // With a null receiver, RegisterReceiver only returns the current sticky
                        // battery intent and registers nothing, so nothing has to be unregistered
                        // later.
                        using (var battery = Application.Context.RegisterReceiver(null, filter))
                        {
                            // Missing extras read as -1, so level -1 and scale -1 give a result of
                            // 100.
                            int level = battery.GetIntExtra(BatteryManager.ExtraLevel, -1);
                            int scale = battery.GetIntExtra(BatteryManager.ExtraScale, -1);

                            // calculate charge percent
                            return (int)Math.Floor(level * 100D / scale);
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }
        }
        public BatteryStatus Status
        {
            get
            {
                try
                {
                    // register receiver that gets battery broadcast
                    using (var filter = new IntentFilter(Intent.ActionBatteryChanged))
                    {
                        using (var battery = Application.Context.RegisterReceiver(null, filter))
                        {
                            var status = battery.GetIntExtra(BatteryManager.ExtraStatus, -1);
                            var isCharging = status == (int)Android.OS.BatteryStatus.Charging || status == (int)Android.OS.BatteryStatus.Full;

                            // how are we charging?
                            // from charge plug
                            var chargePlug = battery.GetIntExtra(BatteryManager.ExtraPlugged, -1);
                            var usbCharge = chargePlug == (int)BatteryPlugged.Usb;
                            var acCharge = chargePlug == (int)BatteryPlugged.Ac;
                            var wirelessCharge = chargePlug == (int)BatteryPlugged.Wireless;

                            // Any known plug type counts as charging whatever the status says, so
                            // a full battery on AC power reports Charging rather than Full.
                            bool cargando= usbCharge || acCharge || wirelessCharge;
                            
                            if (cargando)
                                return BatteryStatus.Charging;
                            else
                            {
                                // Reached only when no known plug is connected; a missing or
                                // unlisted status such as -1 falls to Unknown.
                                switch (status)
                                {
                                    case (int)Android.OS.BatteryStatus.Charging:
                                        return BatteryStatus.Charging;
                                    case (int)Android.OS.BatteryStatus.Discharging:
                                        return BatteryStatus.Discharging;
                                    case (int)Android.OS.BatteryStatus.Full:
                                        return BatteryStatus.Full;
                                    case (int)Android.OS.BatteryStatus.NotCharging:
                                        return BatteryStatus.NotCharging;
                                    default:
                                        return BatteryStatus.Unknown;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        public PowerSource PowerSource
        {
            get
            {
                try
                {
                    // register receiver that gets battery broadcast
                    using (var filter = new IntentFilter(Intent.ActionBatteryChanged))
                    {
                        using (var battery = Application.Context.RegisterReceiver(null, filter))
                        {
                            var status = battery.GetIntExtra(BatteryManager.ExtraStatus, -1);
                            var isCharging = status == (int)Android.OS.BatteryStatus.Charging || status == (int)Android.OS.BatteryStatus.Full;
                            
                            // how are we charging?
                            // from charge plug
                            var chargePlug = battery.GetIntExtra(BatteryManager.ExtraPlugged, -1);
                            var usbCharge = chargePlug == (int)BatteryPlugged.Usb;
                            var acCharge = chargePlug == (int)BatteryPlugged.Ac;
                            var wirelessCharge = chargePlug == (int)BatteryPlugged.Wireless;

                            // A missing plug extra (-1) or an unlisted plug code is reported as
                            // running on battery.
                            if (!usbCharge && !acCharge && !wirelessCharge)
                                return PowerSource.Battery;
                            // The plug value is tested for equality against distinct constants, so
                            // at most one of these checks can be true.
                            if (usbCharge)
                                return PowerSource.Usb;
                            if (acCharge)
                                return PowerSource.Ac;
                            if (wirelessCharge)
                                return PowerSource.Wireless;

                            return PowerSource.Other;
                        }
                    }                    
                }
                catch
                {
                    throw;
                }
            }
        }
    }
} 
