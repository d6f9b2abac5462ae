// Stand-in for Coffee's UIShiny (Coffee.UIExtensions), a renderer effect: plain, it only notes that it played.
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
    [RequireComponent(typeof(Image))]
    public class UIShiny : MonoBehaviour
    {
        public int m_PlayCount { get; private set; }
        public void Play() { m_PlayCount++; }
    }
}
