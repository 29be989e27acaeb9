using UnityEngine;

namespace Game
{
    /// <summary>
    /// Plays 2D sound effects by name. A clip is looked up under each SoundDefine.soundsPaths
    /// folder in turn and played as a one-shot on this object's AudioSource.
    /// </summary>
    public class SoundManager : UnitySingleton<SoundManager>
    {
        AudioSource m_AudioSource;

        protected override void OnInit()
        {
            m_AudioSource = gameObject.AddComponent<AudioSource>();
            m_AudioSource.spatialBlend = 0f;    //2D
        }

        public void PlaySound2D(string name, float volume = 1f)
        {
            AudioClip clip = null;
            for (int i = 0; i < SoundDefine.soundsPaths.Length && clip == null; i++)
            {
                clip = Resources.Load<AudioClip>(SoundDefine.soundsPaths[i] + name);
            }
            // A missing clip plays nothing.
            if (clip != null)
            {
                m_AudioSource.PlayOneShot(clip, volume);
            }
        }
    }
}
