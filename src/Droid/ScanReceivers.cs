/*
 * Turns broadcasts from hardware barcode readers into a scanDataReceived event carrying the
 * trimmed code. Each subclass gives its model's action as IntentAction, for whoever registers the
 * receiver, and names the extra that holds the code.
 */
using System;
using Android.Content;

namespace bAccessPhone.Droid.BroadcastReceiver
{
    /// <summary>
    /// A hardware scanner's broadcast: each reader model sends the code under its own action and extra.
    /// </summary>
    public abstract class ScanReceiverBase : global::Android.Content.BroadcastReceiver
    {
        public event EventHandler<string> scanDataReceived;

        protected abstract string ExtraData { get; }

        public override void OnReceive(Context context, Intent intent)
        {
            // An intent without this extra, or with a non-string value in it, yields null, and no
            // event is raised.
            string codigo = intent.GetStringExtra(ExtraData);
            if (codigo != null)
            {
                // If nothing has subscribed, the code is simply dropped.
                scanDataReceived?.Invoke(this, codigo.Trim());
            }
        }
    }

    public class ScanReceiver : ScanReceiverBase
    {
        public const string IntentAction = "android.intent.ACTION_DECODE_DATA";
        protected override string ExtraData => "barcode_string";
    }

    public class ScanReceiverRCV : ScanReceiverBase
    {
        public const string IntentAction = "scan.rcv.message";
        protected override string ExtraData => "barocode";
    }

    public class ScanReceiverSunmi : ScanReceiverBase
    {
        public const string IntentAction = "com.sunmi.scanner.ACTION_DATA_CODE_RECEIVED";
        protected override string ExtraData => "data";
    }

    public class ScanReceiverZebra : ScanReceiverBase
    {
        public const string IntentAction = "com.symbol.datawedge.api.ACTION_SCAN";
        protected override string ExtraData => "com.symbol.datawedge.data_string";
    }

    public class ScanReceiverTest : ScanReceiverBase
    {
        public const string IntentAction = "bAccessPhone.TEST_SCAN";
        protected override string ExtraData => "data";
    }
}
