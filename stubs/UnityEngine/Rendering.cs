// Part of the stand-in for the Unity engine: renderers, materials, sprites, textures, animators, curves.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material() { name = "Default-Material"; }
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material _material;
        public Material material
        {
            get => _material ?? (_material = new Material { name = name + " (Instance)" });
            set => _material = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite();
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// SetTrigger does nothing in this stub; Unity sets the named trigger parameter on the
        /// animator.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public class AnimationCurve
    {
    }
}
