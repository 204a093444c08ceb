/*
 * Gives subclasses shortcut properties for six common components on the same GameObject. Each
 * property calls GetComponent the first time it is read and keeps the result in its backing field,
 * so later reads skip the lookup. The cache belongs to each instance and is filled only on demand;
 * nothing is fetched up front.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo
{
    /// <summary>
    /// MonoBehaviour with the common components fetched on first use and cached.
    /// </summary>
    public class RGMonoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// A field stays null while the GameObject lacks that component, so every read repeats the
        /// GetComponent search until one is found.
        /// </summary>
        private SpriteRenderer _spriteRenderer;
        private Rigidbody2D _rigidbody2d;
        private ParticleSystem _particleSystem;
        private Image _image;
        private Animator _animator;
        private RectTransform _rectTransform;

        public SpriteRenderer spriteRenderer
        {
            get
            {
                // Unity's overloaded == also counts a destroyed component as null, so a component
                // that was removed and later re-added is fetched again rather than returned stale.
                if (_spriteRenderer == null)
                {
                    _spriteRenderer = GetComponent<SpriteRenderer>();
                }
                return _spriteRenderer;
            }
        }

        public Rigidbody2D rigidbody2d
        {
            get
            {
                if (_rigidbody2d == null)
                {
                    _rigidbody2d = GetComponent<Rigidbody2D>();
                }
                return _rigidbody2d;
            }
        }

        public ParticleSystem particleSystem
        {
            get
            {
                if (_particleSystem == null)
                {
                    _particleSystem = GetComponent<ParticleSystem>();
                }
                return _particleSystem;
            }
        }

        public Image image
        {
            get
            {
                if (_image == null)
                {
                    _image = GetComponent<Image>();
                }
                return _image;
            }
        }

        public Animator animator
        {
            get
            {
                if (_animator == null)
                {
                    _animator = GetComponent<Animator>();
                }
                return _animator;
            }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }
    }
}
