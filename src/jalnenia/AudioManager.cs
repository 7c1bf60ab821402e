/*
 * Tracks the current loop, music track and ambiance by name and writes every play or stop to the
 * Unity log. The stops for loop, music and ambiance do nothing when nothing is recorded, so a
 * repeated stop logs only once. The stops for effects, dialogue and commentator always log.
 * Delayed effects run as coroutines on this component.
 */
using System.Collections;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Plays the game's sounds by name: one-shot effects, one loop, music, ambiance, and stops
    /// dialogue and the commentator. There is no audio device here, so each call reports what it
    /// would play or stop.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        private string currentLoop;
        private MusicType? currentMusic;
        private bool isMusicPaused;
        private string currentAmbiance;

        public void PlaySfx(string name, float volumeMultiplier = 1, float delay = 0)
        {
            // A delay of zero or less logs immediately. A positive delay waits in a coroutine,
            // which is dropped if this GameObject is deactivated or destroyed first.
            if (delay > 0)
                StartCoroutine(PlaySfxDelayed(name, volumeMultiplier, delay));
            else
                Report("sfx", name, volumeMultiplier);
        }

        private IEnumerator PlaySfxDelayed(string name, float volumeMultiplier, float delay)
        {
            // WaitForSeconds counts scaled time, so while Time.timeScale is 0 the delayed effect
            // does not play.
            yield return new WaitForSeconds(delay);
            Report("sfx", name, volumeMultiplier);
        }

        public void StopSfx()
        {
            Debug.Log("[audio] sfx stopped");
        }

        public void PlayLoop(string name, float volume = 1)
        {
            // A new loop replaces the recorded one without logging a stop for the old loop.
            currentLoop = name;
            Report("loop", name, volume);
        }

        public void StopLoop()
        {
            if (currentLoop == null)
                return;
            Debug.Log("[audio] loop stopped: " + currentLoop);
            currentLoop = null;
        }

        public void PlayMusic(MusicType type, float volume, float fade)
        {
            currentMusic = type;
            // Starting music clears the paused flag, so a PauseMusic(false) right after it is
            // ignored.
            isMusicPaused = false;
            Report("music", type.ToString(), volume, fade);
        }

        public void PauseMusic(bool pause = true)
        {
            // Does nothing when no music is recorded or the music is already in the requested
            // state. PauseMusic() pauses and PauseMusic(false) resumes.
            if (currentMusic == null || isMusicPaused == pause)
                return;
            isMusicPaused = pause;
            Debug.Log("[audio] music " + (pause ? "paused" : "resumed") + ": " + currentMusic);
        }

        public void StopMusic()
        {
            if (currentMusic == null)
                return;
            Debug.Log("[audio] music stopped: " + currentMusic);
            currentMusic = null;
            isMusicPaused = false;
        }

        public void PlayAmbiance(string ambiance, float fade)
        {
            currentAmbiance = ambiance;
            Report("ambiance", ambiance, 1, fade);
        }

        public void StopAmbiance()
        {
            if (currentAmbiance == null)
                return;
            Debug.Log("[audio] ambiance stopped: " + currentAmbiance);
            currentAmbiance = null;
        }

        public void StopDialogue()
        {
            Debug.Log("[audio] dialogue stopped");
        }

        public void StopCommentator(float fadeOutTime)
        {
            Debug.Log("[audio] commentator stopped (fade " + fadeOutTime + "s)");
        }

        private static void Report(string kind, string name, float volume, float fade = 0)
        {
            string line = "[audio] " + kind + ": " + name;
            // A volume of exactly 1 is left out of the line. For example, Report("sfx", "hit",
            // 0.7f) logs "[audio] sfx: hit (volume 0.7)".
            if (volume != 1)
                line += " (volume " + volume + ")";
            if (fade > 0)
                line += " (fade " + fade + "s)";
            Debug.Log(line);
        }
    }
}
