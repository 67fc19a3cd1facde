/*
 * Draws one node of a skill tree as a button and keeps its look in sync with the SkillGesture node
 * it is bound to. Assigning gestureLeaf links the node back to this component and repaints, and
 * toggling inPath, Highlithed or InChallenge also repaints. repaint sets lock, shadow, challenge
 * icon and progress visibility. It then animates the progress bar's color and scale from the
 * node's ratio of purchased tricks to all tricks, while Update drives the per-frame blinking and
 * pulsing. SkillGesture holds the tree itself and computes its counts recursively over childrens.
 */
using Beldera.JSONBase;
using UnityEngine;
using UnityEngine.UI;
using ValueAnimator;
using AdvancedInspector;
using System;
using System.Collections.Generic;
using PridaVia;


namespace SkillVisualiser
{
	public class UIGesture : MonoBehaviour
	{
		SkillGesture _gestureLeaf;
		/// <summary>
		/// Setting this also writes the back-reference on the node, so the node can reach its
		/// widget through UI.
		/// </summary>
		[ReadOnly]
		public SkillGesture gestureLeaf {
			get { return _gestureLeaf; }
			set {
				_gestureLeaf = value;
				value.UI = this;
				repaint();
			}
		}
		/// <summary>
		/// Marks the node as lying on the chosen path; it hides the challenge icon and can collapse
		/// the progress bar in repaint.
		/// </summary>
		bool _inPath = false;
		public bool inPath {
			get { return _inPath; }
			set {
				_inPath = value;
				repaint();
			}
		}

		public int id;
		public Button rootButton;
		public Transform rootForChilds;
		public UIGesture[] childs;
		public Graphic graphicToColorize;
		public Graphic shadow;
		public GameObject challengeIcon;
		bool highlithed = false;
		/// <summary>
		/// While true, repaint shows the shadow and Update blinks the colorized graphic and the
		/// shadow's alpha.
		/// </summary>
		public bool Highlithed {
			get {
				return this.highlithed;
			}
			set {
				CLogger.LogFormat("#skillvisualiser# set hiligthed on gui for {0}", this.gestureLeaf.gesture.gesture);
				this.highlithed = value;
				this.repaint();
			}
		}
		bool inChallenge = false;
		/// <summary>
		/// While true and the node is off the path, repaint shows the challenge icon and Update
		/// pulses its scale.
		/// </summary>
		public bool InChallenge {
			get {
				return this.inChallenge;
			}
			set {
				CLogger.LogFormat("#skillvisualiser# set in challenge = {1} on gui for {0}", this.gestureLeaf.gesture.gesture, value);
				this.inChallenge = value;
				this.repaint();
			}
		}
		public Color lockedColor = Color.black;
		public Transform @lock;
		public Transform progress;
		public ValAnimator animator;
		public Gradient color;
		public Color highlightedColor;
		public float blinkSpeed = 1;
		public float whiteAmountLocked = 0;

		float progressAmount;
		bool locked;

		/// <summary>
		/// Recomputes every visual from the current flags and the bound node; lock state is decided
		/// first so that the early return leaves locked nodes in lockedColor with no progress
		/// animation.
		/// </summary>
		void repaint()
		{
			// Outside play mode every node is shown locked, so the node's lock state is not
			// queried in the editor.
			this.locked = !Application.isPlaying || gestureLeaf.locked;
			// Records whether the lock was visible before this repaint; without a lock object the
			// node counts as previously locked.
			bool lockedBeforeUpdate = this.@lock != null ? this.@lock.gameObject.activeSelf : true;
				
			if(this.@lock != null)
				this.@lock.gameObject.SetActive (this.locked);

			if(this.shadow != null)
				this.shadow.gameObject.SetActive (highlithed);

			if(this.challengeIcon != null) {
				this.challengeIcon.SetActive(this.inChallenge && !this.inPath);
			}

			if(this.progress != null)
				this.progress.gameObject.SetActive(!this.locked);
			
			// Reset to lockedColor on each repaint; for highlighted nodes Update overwrites it
			// every frame.
			graphicToColorize.color = lockedColor;
			
			if(this.locked){
				return;
			}
			
			// Maps the purchased ratio onto 0.1..1 so an unlocked node with nothing bought still
			// shows a sliver, e.g. 3 of 6 tricks bought gives 0.1 + 0.5 * 0.9 = 0.55.
			this.progressAmount = 0.1f + ((float)this.gestureLeaf.getPurchasedTrickCount() / (float)this.gestureLeaf.getTrickCount()) * 0.9f;
			// A subtree with no tricks divides 0 by 0, which gives NaN, and is then shown as full.
			if(float.IsNaN(this.progressAmount)) {
				this.progressAmount = 1;
			}
			// On the path, a node whose lock was already hidden before this repaint has its bar
			// shrink to zero; otherwise the bar grows to the progress amount.
			var animateToScale = (!this.inPath || lockedBeforeUpdate) ? this.progressAmount : 0;

			// Color is sampled from the gradient at the same progress amount, so color and size
			// stay matched.
			this.animator.addAnimation (this.progress, new MultiValue (new Value[] {
				new GraphicColor(this.color.Evaluate(this.progressAmount)),
				new ValueAnimator.Scale(new Vector3(animateToScale, animateToScale, 1))
			}), 0.3f, progressUpdateEnd, 0.5f, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
		}

		void progressUpdateEnd()
		{
		}

		void hideProgress () {
			this.progress.gameObject.SetActive(false);
		}

		public void Update () {
			if (this.highlithed) {
				// t oscillates between 0 and 1 at blinkSpeed, blending lockedColor toward
				// highlightedColor and driving the shadow's alpha.
				float t = Mathf.Sin(Time.timeSinceLevelLoad * this.blinkSpeed) / 2 + 0.5f;
				graphicToColorize.color = Color.Lerp(lockedColor, highlightedColor, t);
				if(this.shadow != null)
					this.shadow.color = new Color(this.shadow.color.r, this.shadow.color.g, this.shadow.color.b, t);
			}

			if(this.inChallenge && this.challengeIcon != null && this.challengeIcon.activeSelf) {
				// Scale pulses between 0.75 and 1.25.
				float s = Mathf.Sin(Time.timeSinceLevelLoad * this.blinkSpeed) / 4 + 1;
				this.challengeIcon.transform.localScale = new Vector3(s, s, s);
			}
			
		}
	}

	/// <summary>
	/// A node of the skill tree holding a gesture, its tricks and child nodes, with parent and UI
	/// links set at runtime rather than serialized.
	/// </summary>
	public class SkillGesture : IEquatable<SkillGesture>
	{

		public float rotation;
		[NonSerialized]
		[AdvancedInspector.Inspect]
		public Gesturator.Gesture gesture;
		[NonSerialized]
		public SkillGesture parent;
		[NonSerialized]
		public UIGesture UI;
		[NonSerialized]
		[AdvancedInspector.Inspect]
		public List<TrickInfo> tricks = new List<TrickInfo>();

		public SkillGesture[] childrens = new SkillGesture[0];

		public override string ToString()
		{
			return gesture.gesture.ToString();
		}

		/// <summary>
		/// Equality is by reference, since == is not overloaded here.
		/// </summary>
		public bool Equals(SkillGesture other)
		{
			return other == this;
		}
		
		public bool locked { get {
			return this.gesture.resolveLocked ();
		}}

		/// <summary>
		/// Counts leaves: a node without children counts as one, so a root whose two children hold
		/// 2 and 3 leaves returns 5.
		/// </summary>
		public int getLeafCount (){
			if(childrens == null || childrens.Length == 0) return 1;
			int s = 0;
			
			for(int i = 0; i < childrens.Length; i ++){
				s += childrens[i].getLeafCount ();
			}

			return s;
		}
		/// <summary>
		/// Counts only unlocked leaves; the lock state of inner nodes is not consulted.
		/// </summary>
		public int getUnlockedCount (){
			if(childrens == null || childrens.Length == 0) return locked ? 0 : 1;
			int s = 0;
			
			for(int i = 0; i < childrens.Length; i ++){
				s += childrens[i].getUnlockedCount ();
			}

			return s;
		}

		/// <summary>
		/// Sums this node's own tricks and those of every descendant.
		/// </summary>
		public int getTrickCount (){
			int s = tricks.Count;
			if(childrens == null || childrens.Length == 0) return s;
				
			for(int i = 0; i < childrens.Length; i ++){
				s += childrens[i].getTrickCount ();
			}

			return s;
		}

		/// <summary>
		/// Counts tricks whose userData is above zero, in this node and all descendants, over the
		/// same scope as getTrickCount so their ratio stays within 0..1.
		/// </summary>
		public int getPurchasedTrickCount (){
			int s = 0;

			for(int i = 0; i < tricks.Count; i ++) {
				if(tricks[i].userData > 0) {
					s++;
				}
			}
			if(childrens == null || childrens.Length == 0) return s;
			
			for(int i = 0; i < childrens.Length; i ++){
				s += childrens[i].getPurchasedTrickCount ();
			}

			return s;
		}	

		/// <summary>
		/// Depth counted from one: a root returns 1 and its child returns 2.
		/// </summary>
		public int GetLevelsToRoot() {
			if(parent == null) return 1;
			return 1 + parent.GetLevelsToRoot();
		}
	}
}
