/*
 * Subclasses Editor without adding members, giving a separate type for a renderer.
 */
using Xamarin.Forms;

namespace TalkApp2BothNew.CustomRenderers
{
    public class CustomEditor : Editor
    {
    }
}
