/*
 * Battery reading given as a charge percentage, charging state and power source. The enum values
 * differ from Android's battery codes, so they must be mapped.
 */
namespace bAccessPhone.Interfaces
{
    public enum BatteryStatus
    {
        Charging,
        Discharging,
        Full,
        NotCharging,
        Unknown
    }

    public enum PowerSource
    {
        Battery,
        Ac,
        Usb,
        Wireless,
        Other
    }

    public interface IBattery
    {
        int RemainingChargePercent { get; }
        BatteryStatus Status { get; }
        PowerSource PowerSource { get; }
    }
}
