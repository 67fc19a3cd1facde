namespace Gesturator
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using ValueAnimator;
    using SVGImporter;

    /// <summary>
    /// GUI element that represent one leaf of tree structure that is main GUI element for
    /// gesturator module. There are dynamically added due vector based framework.
    /// </summary>
    [RequireComponent( typeof(RectTransform), typeof(Image) )]
    public class GesturatorLeaf : MonoBehaviour
    {
        public SVGAsset normal;
        
        public SVGAsset inPath;
        
        public Sprite normalBitmap;
    
        public Sprite inPathBitmap;

        /// <summary>
        /// link to Gesturator object 
        /// </summary>
        protected GesturatorRoot _gesturator;

        /// <summary>
        /// next leaf generated from this prefab
        /// </summary>
        public GameObject generateLeafFromPrefab;

        /// <summary>
        /// child GesturatorLeafs of this leaf
        /// </summary>
        public GesturatorLeaf[] leafs;

        /// <summary>
        /// parent GesturatorLeaf
        /// </summary>
        private GesturatorLeaf parent;

        /// <summary>
        /// link for rect transform
        /// </summary>
        protected Graphic _image;

        private EventTrigger trigger;

        /// <summary>
        ///  serial number of concrete leaf
        /// </summary> 
	    public int _number = 1;       
        
        /// <summary>
        /// are this leaf and all its parents selected
        /// </summary> 
	    private bool _selected = false;
        
        /// <summary>
        /// need to count result value
        /// </summary> 
	    public int thisgesture;     
        
        /// <summary>
        /// link for complicated image to sharing color component
        /// </summary> 
	    public Graphic hoverImage;
        
        /// <summary>
        /// link for small image
        /// </summary> 
	    [System.NonSerialized]
        [HideInInspector]
        public Graphic normalImage;                
        
        /// <summary>
        /// link to gesture if this leaf is result one
        /// </summary> 
	    [System.NonSerialized]
        [HideInInspector]
        public Gesture gesture;         
        
        /// <summary>
        /// angle for editor purposes, value is upated by countChildByMouse fn
        /// </summary> 
	    public float angle = 0.0f;                
        
        /// <summary>
        /// for davelopers to inspect state of this leaf
        /// </summary> 
	    public string debugState = string.Empty;

        /// <summary>
        /// when nessesary to find gesturator, get it from scene
        /// </summary> 
	    protected GesturatorRoot gesturator
	    {
	        get
	        {
	            // Resolved lazily from the scene on first use, so leaves created before setParent
	            // still reach a root.
	            if (_gesturator == null) _gesturator = GameObject.FindObjectOfType<GesturatorRoot>();
	            return _gesturator;
	        }
	        set
	        {
	            _gesturator = value;
	        }
	    }

        
        /// <summary>
        /// all leafs has it. this leaf and all its parents selected
        /// </summary> 
	    [AdvancedInspector.Inspect]
	    public bool selected
	    {
	        get
	        {
	            return _selected;
	        }
	        set
	        {
	            // Only a real change of value drives an animation, so setting the same value twice
	            // starts nothing new.
	            if (value != _selected)
	            {
                    if (!value)
	                {
	                    setHidden();
	                    // Deselecting cascades down the whole subtree, so a branch never stays lit
	                    // under a hidden leaf.
	                    foreach (var leaf in leafs)
	                    {
	                        leaf.selected = false;
	                    }
	                }
                    else if (gesturator.gestureLeafs.Length > 0 && gesturator.gestureLeafs[gesturator.gestureLeafs.Length - 1] == this)
	                {
	                    setActual();
	                }
	                else
	                {
	                    setInPath();
	                }

	                // Stored after the animation calls, so the cascade above runs while this leaf
	                // still reads as selected.
	                _selected = value;
	            }
	        }
	    }
        
		/// <summary>
        /// animate leaf to normal state
        /// </summary> 
	    public void setActual()
	    {     
            // The image is swapped through the callback rather than at once, so the picture
            // changes as part of the animation.
            gesturator.gAnimator.addAnimation(transform, new Scale(Vector3.one), 0.1f, setNormalImage, 0.8f);
	        debugState = "actual";
        }

        /// <summary>
        /// animate leaf to inpath state
        /// </summary> 
	    public void setInPath()
	    {
	        gesturator.gAnimator.addAnimation(transform, new Scale(new Vector3(0.5f, 0.5f, 0.5f)), 0.1f, setInPathImage, 0.8f);
            debugState = "inpath";
        }


        /// <summary>
        /// animate leaf to hidden state
        /// </summary> 
	    public void setHidden()
	    {
	        gesturator.gAnimator.addAnimation(transform, new Scale(Vector3.zero), 0.1f, null, 0);
            debugState = "hidden";
        }


        /// <summary>
        /// set leaf to hidden state and all his children selected = false
        /// </summary> 
	    public void setHiddenImmediate()
	    {
	        // A zero duration applies the hidden scale without a visible transition, and the
	        // recursion clears the whole subtree.
	        gesturator.gAnimator.addAnimation(transform, new Scale(Vector3.zero), 0, null, 0);
	        // The backing field is written directly so no shrink animation is queued and children
	        // are not visited twice.
	        _selected = false;
	        for (int i = 0; i < leafs.Length; i++)
	        {
	            leafs[i].setHiddenImmediate();
	        }
	        debugState = "hidden";
	    }

        /// <summary>
        /// set normal sprite to visible components 
        /// </summary> 
        public void setNormalImage()
	    {
	        hoverImage.enabled = false;
	        normalImage.enabled = true;
        }
               
        /// <summary>
        /// set inpath bitmap to visible components 
        /// </summary> 
	    public void setInPathImage()
	    {
	        hoverImage.enabled = true;
	        normalImage.enabled = false;
	    }
        
        /// <summary>
        /// child instantiate when need and check for errors
        /// </summary> 
	    protected void Awake()
	    {
	        normalImage = GetComponent<Graphic>();
	        if (hoverImage == null && transform.childCount > 0)
	        {
	            hoverImage = transform.GetChild( 0 ).GetComponent<Graphic>();
	        }

	        // Runs in Awake, before setParent, so the color comes from the root found in the
	        // scene.
	        normalImage.color = gesturator.defaultColor;

	        if (hoverImage != null)
	        {
                hoverImage.color = gesturator.defaultColor;
	        }

	        trigger = GetComponent<EventTrigger>();

	        if (generateLeafFromPrefab != null)
	        {
	            // The prefab instance holds the next tier of leaves, and its leaf components
	            // become this leaf's children; the tiers that those leaves generate stay theirs.
	            var childLeafs = Instantiate(generateLeafFromPrefab, Vector3.zero, Quaternion.identity);
	            childLeafs.transform.SetParent(this.transform);
	            // Placed first among the siblings so the child tier draws beneath this leaf's own
	            // images.
	            childLeafs.transform.SetAsFirstSibling();
	            childLeafs.name = transform.name + " subleafs";
	            leafs = System.Array.FindAll(childLeafs.GetComponentsInChildren<GesturatorLeaf>(), leaf => leaf.transform.parent.GetComponentInParent<GesturatorLeaf>() == this);

	            childLeafs.transform.rotation = transform.rotation;
	            // Doubled scale keeps the child tier at its authored size once this leaf shrinks
	            // to half in the in-path state.
	            childLeafs.transform.localScale = new Vector3(2.0f,2.0f,2.0f);
	            childLeafs.transform.localPosition = Vector3.zero;
	        }

	        if (gesturator != null && gesturator.gAnimator != null)
	        {
                // Every leaf starts hidden at zero scale until selection makes it grow.
                gesturator.gAnimator.addAnimation(transform, new Scale(Vector3.zero), 0, null, 0);
	        }
	    }

        /// <summary>
        /// link used for culculating direction
        /// </summary> 
	    public Graphic image
	    {
	        get
	        {
	            if (_image == null)
	            {
	                _image = GetComponent<Graphic>();
	            }
	            return _image;
	        }
	    }
        
        /// <summary>
        /// setting parent for leaf
        /// </summary> 
	    public void setParent(GesturatorLeaf gl)
	    {
	        parent = gl;
	        gesturator = gl.gesturator;
	        // Each call reports a depth one past this leaf, so the root keeps the deepest level in
	        // the tree.
	        gesturator.setMaxLevel(getLevel() + 1);
	        foreach (var leaf in leafs)
	        {
	            leaf.setParent(this);    
	        }
	    }

        /// <summary>
        /// check is allowed by gesturator
        /// </summary> 
	    public virtual bool isAllowed()
	    {
	        if (gesturator != null)
	        {
                int g = getGesture();
                // The cached gesture is reused only while its code still matches this path;
                // otherwise the list is searched again.
                if (gesture == null || gesture.gesture != g)
                {
                    for (int i = 0; i < GesturatorRoot.gestures.Length; i++)
                    {
                        // Only an allowed entry is cached, so a matching code that is disallowed
                        // falls through to false.
                        if (GesturatorRoot.gestures[i].gesture == g && GesturatorRoot.gestures[i].isAllowed)
                        {
                            gesture = GesturatorRoot.gestures[i];
                            return gesture.isAllowed;
                        }
                    }
                    return false;
                }
                return gesture.isAllowed;
	        }
	        return false;
        }

        /// <summary>
        /// return gesture of leaf
        /// </summary> 
	    public virtual int getGesture()
        {
            // One decimal digit per level: a leaf numbered 3 under a parent with code 21 gives
            // 213.
            return number + 10*parent.getGesture();
	    }

        /// <summary>
        /// used to update angle value
        /// </summary> 
	    public void countChildByMouse()
	    {
	        Vector3[] corners = new Vector3[4];
            image.rectTransform.GetWorldCorners(corners);
            // The average of both diagonal midpoints gives the rect's center, even when the leaf
            // is rotated.
            Vector2 mid = Vector3.Lerp(Vector3.Lerp(corners[0], corners[2], 0.5f), Vector3.Lerp(corners[1], corners[3], 0.5f), 0.5f);
	        Vector2 v = gesturator.getMousePosition() - mid;
	        // Degrees measured clockwise from straight up: up is 0, right is 90, left is 270.
	        angle = Mathf.Acos(v.normalized.y) * Mathf.Rad2Deg;
	        if (v.x < 0)
	        {
	            angle = 360.0f - angle;
	        }

        }

        /// <summary>
        /// used for getting real condition by number, could be changed in right 2 left condition horisontal flag
        /// </summary> 
	    public int number
	    {
	        get
	        {
                var val = _number;
                // When direction is 1 the numbering is mirrored. Top-level leaves map n to 10 - n,
                // with 1 kept as it is, so 3 becomes 7. Deeper leaves map n to 4 - n, so 1 becomes
                // 3.
                if (gesturator.direction == 1)
                {
                    
                    if (parent == gesturator)
                    {
                        if (_number == 1)
                        {
                            val = _number;
                        
                        }
                        else
                        {
                            val = 10 - _number;
                        }
                    }
                    else
                    {
                        val = 4 - _number;
                    }
                }
	            return val;

	        }
	    }

        /// <summary>
        /// get level of this leaf
        /// </summary> 
	    public virtual int getLevel()
	    {
	        return parent.getLevel() + 1;
	    }
    }
}
