/*
 * Sound cues to play; only PlayNO and PlayPE can also vibrate.
 */
namespace bAccessPhone.Interfaces
{
    public interface IAudio
    {
        void PlaySI();
        void PlayNO(bool bVibrate);
        void PlayPE(bool bVibrate);
        void PlayES();
        void PlayOF();
    }
}
