using DarkTonic.MasterAudio;
using P31RestKit;
using UnityEngine;
using UnityEngine.UI;


public static class Sound
{
    /// <summary>
    /// Play and remember, remembers the currently played sound so it can be stopped without needing to specify the sound, useful for stopping music when we don't know which song is playing
    /// </summary>
    /// <param name="sType"></param>
    /// <param name="volumePercentage"></param>
    /// <param name="pitch"></param>
    /// <param name="delaySoundTime"></param>
    /// <param name="variationName"></param>
    /// <param name="isChaining"></param>
    /// <param name="isSingleSubscribedPlay"></param>
    /// <returns></returns>
    public static PlaySoundResult PlayAndRemember(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
    {
        // An empty or null sound name plays nothing and returns null, so callers must null-check
        // the result before using it.
        if (!string.IsNullOrEmpty(sType))
        {
            return MasterAudio.PlaySound(sType, volumePercentage, pitch, delaySoundTime, variationName, isChaining, isSingleSubscribedPlay);
        }
        return null;
    }

    /// <summary>
    /// Basic interface to play a sound and forget about it
    /// </summary>
    /// <param name="sType"></param>
    /// <param name="volumePercentage"></param>
    /// <param name="pitch"></param>
    /// <param name="delaySoundTime"></param>
    /// <param name="variationName"></param>
    /// <param name="isChaining"></param>
    /// <param name="isSingleSubscribedPlay"></param>
    public static void Play(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
    {
        if (!string.IsNullOrEmpty(sType))
        {
            // Only the name, volume, pitch, delay and variation are passed on here.
            MasterAudio.PlaySoundAndForget(sType, volumePercentage, pitch, delaySoundTime, variationName);
        }
    }
    
    internal static bool IsSFXEnabled()
    {
        // SFX counts as enabled only when the stored value is above zero, so a missing or zero
        // value means off.
        return Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX) > 0;
    }

    internal static void SetSFXEnabled(bool enabled)
    {
        // The setting is saved as 1 or 0 before muting, so the stored choice and the mixer state
        // change together.
        Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX, enabled ? 1 : 0);
        if (enabled)
        {
            MasterAudio.UnmuteEverything();
        }
        else
        {
            MasterAudio.MuteEverything();
        }
    }

    /// <summary>
    /// Temporarily mutes all game sounds
    /// </summary>
    /// <param name="value"></param>
    internal static void Mute(bool value)
    {
        // This only acts while SFX is enabled, so a temporary unmute can never override the
        // player's SFX-off option.
        if (IsSFXEnabled())
        {
            if (value)
            {
                MasterAudio.MuteEverything();
            }
            else
            {
                MasterAudio.UnmuteEverything();
            }
        }
    }

    internal static void SetBusVolume(string busName, float volume)
    {
        MasterAudio.SetBusVolumeByName(busName, volume);
    }
}
