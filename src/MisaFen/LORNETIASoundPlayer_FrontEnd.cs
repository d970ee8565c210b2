/*
 * Adds a front-end clip array to the inherited sound player; all playback is inherited.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


namespace MisaFen
{
        public class LORNETIASoundPlayer_FrontEnd : LORNETIASoundPlayer
        {

                //front volume/ notification part list
                public AudioClip[] FrontEndSoundList;

        }
}
