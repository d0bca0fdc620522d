// Stand-in for InAudio (InAudioSystem): the audio node and music group types the sound controller holds; they carry nothing here.
using UnityEngine;

namespace InAudioSystem
{
    public class InAudioNode : MonoBehaviour { }
    public class InMusicGroup : MonoBehaviour { }
}
