// Stand-in for Unity's built-in components and assets: Transform and RectTransform, and holders with
// no output (Camera, SpriteRenderer, Sprite, Texture2D, Material, Animator, AudioSource, CanvasGroup).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Transform keeps a two-way parent link that SetParent updates on both sides, and root climbs
    /// it; the other classes only hold values.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public Vector3 localEulerAngles
        {
            get { return rotation.eulerAngles; }
        }

        /// <summary>
        /// Every caller keeps the local position (worldPositionStays false).
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            // worldPositionStays is ignored, unlike Unity, which adjusts localPosition to keep the
            // world position when it is true.
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    /// <summary>
    /// Placeholder art: a texture of one colour.
    /// </summary>
    public class Texture2D : Object
    {
        public Color color;

        public Color GetPixelBilinear(float u, float v)
        {
            // u and v are ignored, unlike Unity, which samples the texture.
            return color;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public enum AnimatorUpdateMode
    {
        Normal
    }

    public struct AnimatorStateInfo
    {
        public float length
        {
            get { return 1f; }
        }
    }

    /// <summary>
    /// Stand-in for animation: a trigger makes its name the current state, and every state lasts 1 s.
    /// </summary>
    public class Animator : Behaviour
    {
        public AnimatorUpdateMode updateMode;

        public string state { get; private set; } = "";

        public void SetTrigger(string name)
        {
            state = name;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;
        public bool loop;

        /// <summary>
        /// Empty: no sound plays, unlike Unity.
        /// </summary>
        public void Play()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
