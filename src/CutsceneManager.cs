using System;
using System.Collections.Generic;
using System.Linq;
using CYDARIX.Timeline;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDARIX
{
    public class CutsceneManager : StaticInstance<CutsceneManager>
    {
        public Action<CutsceneController> OnCutsceneFinished;
        private List<CutsceneController> _controllers = new List<CutsceneController>();

        public bool IsPlaying => _controllers.Any(c => c && c.IsPlaying);

        public void AddCutsceneController(CutsceneController controller)
        {
            if (!_controllers.Contains(controller)) _controllers.Add(controller);
        }

        public void PlayCutscene(PlayableAsset asset)
        {
            var controller = _controllers.FirstOrDefault(c => c && c.Director.playableAsset == asset);
            if (controller)
                controller.Play();
            else
                Debug.LogError($"No cutscene controller holds {asset}", this);
        }
    }
}
