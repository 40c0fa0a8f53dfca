// Stand-in for the Unity engine (Unity is not on this machine): components with plain state;
// no renderer, physics or sound device stands behind them.
namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        // As if a camera saw it, unless a caller says otherwise.
        public bool isVisible = true;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public int timeSamples;
        bool playing;

        public bool isPlaying => playing && enabled;
        public void Play() => playing = enabled;
        public void Pause() => playing = false;
    }

    public class Animator : Behaviour
    {
        // The state played last.
        public string state = "";

        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state };
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string stateName) => name == stateName;
    }

    public class Rigidbody2D : Component { }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public class HingeJoint2D : Joint2D
    {
        public JointMotor2D motor;
    }

    public class CanvasGroup : Component { }

    public enum FullScreenMovieControlMode { Full }

    public enum FullScreenMovieScalingMode { AspectFill }

    public static class Handheld
    {
        // No screen to play on: says what it would play.
        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) =>
            Debug.Log("Playing full screen (" + controlMode + ", " + scalingMode + "): " + path);
    }
}
