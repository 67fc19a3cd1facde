/*
 * Base for text effects; the speed overload logs, ignores speed, and delegates.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class TextEffect : MonoBehaviour
{
   public abstract void setText(string text);

   public virtual void setText(string text,float speed)
   {
        Debug.Log("dev--------" + text);
        setText(text);
   }
}
