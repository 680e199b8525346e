/*
 * Plays and stops sound effects by SoundType, using one AudioSource per mapped clip that Start
 * creates as a child object. Only one fade-out is tracked at a time: StopSound with a positive
 * time records the type, and Update lowers its volume each frame, then stops it and restores full
 * volume. Every public call and the fade do nothing while sound is switched off in the local
 * settings.
 */
using System.Collections.Generic;
using BRIRENEX.Common.Core;
using UnityEngine;
using Assets.Scripts.Infra;

namespace Assets.Scripts.Managers
{
    public class SoundManager : MonoBehaviour
    {
        public enum SoundType{BigWin = 0, Counter = 1, CollectBonus = 2, GenericClick = 3, Lines = 4, Multiplyer = 5,Gem1 = 6,Gem2 = 7,Gem3 = 8,SpecialWin =9, SpinHandle = 10, Spin1 = 11, Spin2 = 12, Spin3 = 13, Stop=14, WinRow=15,JackpotWin = 16,TournamentWin = 17,BetChange = 18
		}

        [System.Serializable]
        public class SoundsMapper
        {
            public AudioClip SoundClip;

            public SoundType Type;
        }

        
        /// <summary>
        /// Filled in the Inspector. Each Type may appear only once, because Dictionary.Add throws
        /// on a repeated key, and playing or stopping an unmapped type throws KeyNotFoundException.
        /// </summary>
        public List<SoundsMapper> SoundsMapping;

        private Dictionary<SoundType, AudioSource> _soundsDictionary;

        private bool _isFadingOut;

        private float _fadeTimeSecs;

        private float _currentTimer;

        private float _currentVolume;

        private SoundType _currentSoundType;

        /// <summary>
        /// The setting is saved on every change, and switching sound off stops every source at
        /// once.
        /// </summary>
        public bool IsSoundOn
        {
            get
            {
                return GenericSingleton<LocalSettingsManager>.Instance.LocalData.IsSoundOn;
            }

            set
            {
                GenericSingleton<LocalSettingsManager>.Instance.LocalData.IsSoundOn = value;
                GenericSingleton<LocalSettingsManager>.Instance.Save();
                if (!value)
                {
                    foreach (var audioSource in _soundsDictionary)
                    {
                        audioSource.Value.Stop();
                    }
                }
            }
        }

        private void Start()
        {
            _soundsDictionary = new Dictionary<SoundType, AudioSource>();
            var index = 1;
            foreach (var soundmapper in SoundsMapping)
            {
                // The running index prefixes the object name, so two entries with the same clip
                // still get different names.
                var soundObject = new GameObject(index++ + "_" + soundmapper.SoundClip.name);
                var audioSource = soundObject.AddComponent<AudioSource>();
                audioSource.playOnAwake = false;
                audioSource.clip = soundmapper.SoundClip;
                soundObject.transform.SetParent(transform);
                _soundsDictionary.Add(soundmapper.Type, audioSource);
            }
        }

        /// <summary>
        /// With a 0.3s fade, at 0.15s perc is 0.5 and the volume becomes 0.5. Once the timer
        /// reaches 0.3, the sound stops and its volume is set back to 1 for the next play.
        /// </summary>
        protected void Update()
        {
            if (!IsSoundOn)
            {
                return;
            }

            if (_isFadingOut)
            {
                var perc = _currentTimer / _fadeTimeSecs;
                if (perc < 1f)
                {
                    var value = Mathf.Lerp(0f, _currentVolume, perc);
                    _soundsDictionary[_currentSoundType].volume = _currentVolume - value;
                }
                else
                {
                    _isFadingOut = false;
                    _soundsDictionary[_currentSoundType].Stop();
                    _soundsDictionary[_currentSoundType].volume = 1f;
                }

                _currentTimer += Time.deltaTime;
            }
        }

        public void PlaySound(SoundType soundType)
        {
            if (!IsSoundOn)
            {
                return;
            }
            // Playing the fading sound again cancels its pending fade.
            if (soundType == _currentSoundType)
            {
                _isFadingOut = false;
            }
            _soundsDictionary[soundType].volume = 1f;
            _soundsDictionary[soundType].Play();
        }

        /// <summary>
        /// Random.Range with ints excludes the upper bound, so each entry is equally likely. With
        /// sound off, the first entry is returned unplayed, so callers still get a valid type to
        /// stop later.
        /// </summary>
        public SoundType PlaySound(params SoundType[] soundTypes)
        {
            if (!IsSoundOn)
            {
                return soundTypes[0];
            }
            var index = Random.Range(0, soundTypes.Length);
            var soundType = soundTypes[index];
            PlaySound(soundType);
            return soundType;
        }

        /// <summary>
        /// A positive fade replaces any fade already in progress. Zero stops the sound immediately.
        /// </summary>
        public void StopSound(SoundType soundType, float fadeOutSeconds = 0f)
        {
            if (!IsSoundOn)
            {
                return;
            }

            if (fadeOutSeconds > 0f)
            {
                _fadeTimeSecs = fadeOutSeconds;
                _currentSoundType = soundType;
                _currentTimer = 0f;
                _currentVolume = 1f;
                _isFadingOut = true;
                
            }
            else
            {
                _soundsDictionary[soundType].Stop();
            }
        }

        public void StopAllSounds()
        {
            if (!IsSoundOn)
            {
                return;
            }

            foreach (var audioSource in _soundsDictionary)
            {
                audioSource.Value.Stop();
            }
        }
    }
}
