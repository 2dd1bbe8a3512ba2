/*
 * Loads each sound once into a dictionary by name, then plays it by creating a new instance for
 * each call, so one sound can overlap itself. Every instance started is kept in a list with its
 * name. IsSoundActive scans that list, which lets PlaySoundIfNotPlaying skip a sound that is
 * already sounding. Update has to run each frame to dispose of finished instances and drop them,
 * or the list keeps growing. A name must be loaded before any play call uses it.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace BugGame.Audio
{
    /// <summary>
    /// Loads sounds by name from plain PCM .wav files in one folder and keeps the instances that
    /// are playing, so they can be asked about and stopped.
    /// </summary>
    public class AudioManager
    {
        #region Fields
        private string folder;
        private Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
        /// <summary>
        /// Pairs rather than a dictionary, so one name can appear several times while copies of it
        /// overlap.
        /// </summary>
        private List<KeyValuePair<string, SoundEffectInstance>> playing = new List<KeyValuePair<string, SoundEffectInstance>>();
        #endregion

        public AudioManager(Game game, string folder)
        {
            this.folder = folder;
        }

        #region Methods
        /// <summary>
        /// Loads folder/name.wav; the name may hold spaces.
        /// </summary>
        public void LoadSound(string name)
        {
            // Loading the same name again replaces its entry.
            sounds[name] = SoundEffect.FromFile(Path.Combine(folder, name + ".wav"));
        }

        public void PlaySound(string name)
        {
            // Full volume, no pitch shift and a centred pan.
            PlaySound(name, 1f, 0f, 0f);
        }

        public void PlaySound(string name, float volume)
        {
            PlaySound(name, volume, 0f, 0f);
        }

        private void PlaySound(string name, float volume, float pitch, float pan)
        {
            // Throws KeyNotFoundException when the name was never loaded.
            SoundEffectInstance instance = sounds[name].CreateInstance();
            instance.Volume = volume;
            instance.Pitch = pitch;
            instance.Pan = pan;
            instance.Play();
            playing.Add(new KeyValuePair<string, SoundEffectInstance>(name, instance));
        }

        public void PlaySoundIfNotPlaying(string name)
        {
            PlaySoundIfNotPlaying(name, 1f, 0f, 0f);
        }

        public void PlaySoundIfNotPlaying(string name, float volume)
        {
            PlaySoundIfNotPlaying(name, volume, 0f, 0f);
        }

        public void PlaySoundIfNotPlaying(string name, float volume, float pitch, float pan)
        {
            // Only an instance in the Playing state blocks a new one; a paused or finished copy
            // does not.
            if (!IsSoundActive(name))
            {
                PlaySound(name, volume, pitch, pan);
            }
        }

        /// <summary>
        /// Whether an instance of that name is still playing.
        /// </summary>
        public bool IsSoundActive(string name)
        {
            foreach (KeyValuePair<string, SoundEffectInstance> entry in playing)
            {
                if (entry.Key == name && entry.Value.State == SoundState.Playing)
                {
                    return true;
                }
            }
            return false;
        }

        public void StopAllSounds()
        {
            foreach (KeyValuePair<string, SoundEffectInstance> entry in playing)
            {
                entry.Value.Stop();
                // Disposed here because the Clear below removes the only reference the manager
                // holds.
                entry.Value.Dispose();
            }
            playing.Clear();
        }

        /// <summary>
        /// Drops the instances that have finished.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Walks backwards so that RemoveAt does not shift entries still waiting to be checked.
            for (int i = playing.Count - 1; i >= 0; i--)
            {
                if (playing[i].Value.State == SoundState.Stopped)
                {
                    playing[i].Value.Dispose();
                    playing.RemoveAt(i);
                }
            }
        }
        #endregion
    }
}
