/*
 * Once at start, shifts this object by move when the main camera's aspect ratio is strictly below
 * (Less) or strictly above (More) the aspect threshold.
 */
using UnityEngine;

public class GuiAspectMOver : MonoBehaviour
{
    public float aspect;
    public Vector3 move;
    public Type type;
  
    public void Start()
    {
        switch (type)
        {
            case Type.Less:
               if (Camera.main.aspect < aspect) transform.position += move;
                break;
            case Type.More:
                if (Camera.main.aspect > aspect) transform.position += move; 
                break;
           
        }
    }

    public enum Type
    {
        Less,More
    }

}
