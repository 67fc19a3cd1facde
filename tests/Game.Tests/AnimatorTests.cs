/*
 * Tests that drive the value animator through engine frames and check where each target ends up.
 * They cover direct additions on the "gui" animator for every kind of animated value, a delta
 * move, the id registry, the easing curves, and an animation set built as the inspector stores it
 * and started when its target is enabled. Each test builds bare objects with Target, queues
 * animations, advances time with EngineLoop, then asserts the final component state. Only game
 * time and the curves set the expected numbers.
 */
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ValueAnimator;
using Xunit;

namespace Game.Tests
{
    public class AnimatorTests : GameTest
    {
        /// <summary>
        /// Makes a fresh object that always carries a RectTransform, so the RectTransform casts and
        /// the anchor, size and offset values below apply. Each requested component type is then
        /// added in order. With no arguments the result is a bare RectTransform object.
        /// </summary>
        static GameObject Target(params System.Type[] components)
        {
            var go = new GameObject("Target", typeof(RectTransform));
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        [Fact]
        public void AnimationsReachTheirTargetsAndCallBackOnce()
        {
            PlayPastTutorial();
            var animator = ValAnimator.GetById("gui");
            var moved = Target();
            int calls = 0;
            // A 1 s linear move to x = 10 on game time, with the callback and the 0.5 that follows
            // it. Halfway through, at 0.5 s, the callback is expected to have run exactly once.
            animator.addAnimation(moved.transform, new LocalPostion(new Vector3(10, 0, 0)), 1f, () => calls++, 0.5f, AnimatorCurve.Linear, TimeType.GameTime);
            EngineLoop.Run(0.5f);
            // Linear over 1 s puts x at 10 × 0.5 = 5 after 0.5 s. The range of ±0.5 allows for the
            // frame that crosses the halfway mark.
            Assert.InRange(moved.transform.localPosition.x, 4.5f, 5.5f);
            Assert.Equal(1, calls);

            var rect = Target();
            var image = Target(typeof(Image));
            var group = Target(typeof(CanvasGroup));
            var text = Target(typeof(TextMeshProUGUI));
            var svg = Target(typeof(SVGImage));
            var rotated = Target();
            var t = (RectTransform)rect.transform;
            // One MultiValue animates anchors, size and scale of the same RectTransform together,
            // under one duration and curve. Of the anchor pair, the second vector (1, 1) is the
            // one checked below as anchorMax.
            animator.addAnimation(t, new MultiValue(new Anchors(new Vector2(0, 0), new Vector2(1, 1)), new Size(new Vector2(30, 40)),
                new Scale(new Vector3(2, 2, 2))), 0.3f, null, 0, AnimatorCurve.EaseInOut);
            animator.addAnimation(image.transform, new GraphicColor(Color.red), 0.3f, null, 0, AnimatorCurve.EaseIn);
            animator.addAnimation(group.transform, new GroupOpacity(0.25f), 0.3f, null, 0, AnimatorCurve.EaseOut);
            // Without the optional arguments the call still finishes within the 0.6 s run, as the
            // asserts on colour and font size show.
            animator.addAnimation(text.transform, new MultiValue(new TMPColor(Color.blue), new TMPFontSize(10)), 0.3f);
            animator.addAnimation(svg.transform, new SvgColor(Color.green), 0.3f, null, 0, AnimatorCurve.SmoothestEaseInOut);
            // Two animations on the same transform with different values, rotation and offsets,
            // must both finish. Neither replaces the other.
            animator.addAnimation(rotated.transform, new Rotation(new Vector3(0, 0, 90)), 0.3f);
            // The Offset pair is checked below through offsetMax, which must equal the second
            // vector (5, 5).
            animator.addAnimation(rotated.transform, new Offset(new Vector2(-5, -5), new Vector2(5, 5)), 0.3f);
            // 0.6 s is twice the 0.3 s durations and also carries the earlier 1 s move past its
            // end (0.5 + 0.6 = 1.1 s). Every target should therefore sit exactly on its final
            // value.
            EngineLoop.Run(0.6f);

            Assert.Equal(new Vector2(1, 1), t.anchorMax);
            Assert.Equal(new Vector2(30, 40), t.sizeDelta);
            Assert.Equal(new Vector3(2, 2, 2), t.localScale);
            Assert.Equal(Color.red, image.GetComponent<Image>().color);
            // Alpha, font size and Euler angles are compared to a few decimal places, since eased
            // floats and the angle conversion need not land exactly.
            Assert.Equal(0.25f, group.GetComponent<CanvasGroup>().alpha, 3);
            Assert.Equal(Color.blue, text.GetComponent<TMP_Text>().color);
            Assert.Equal(10f, text.GetComponent<TMP_Text>().fontSize, 3);
            Assert.Equal(Color.green, svg.GetComponent<SVGImage>().color);
            Assert.Equal(90f, rotated.transform.localEulerAngles.z, 2);
            Assert.Equal(new Vector2(5, 5), ((RectTransform)rotated.transform).offsetMax);
            // The first move finished during the second run, and its callback did not fire a
            // second time.
            Assert.Equal(new Vector3(10, 0, 0), moved.transform.localPosition);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void ADeltaMoveStartsWhereTheTargetIsAndAnIdStaysWithItsLatestAnimator()
        {
            PlayPastTutorial();
            var moved = Target();
            moved.transform.localPosition = new Vector3(40, 0, 0);
            // The target starts at x = 40 when the DeltaPosition of (60, 0) begins. It is linear
            // over 1 s on game time.
            ValAnimator.GetById("gui").addAnimation(moved.transform, new DeltaPosition(new Vector2(60, 0)), 1f, null, 0, AnimatorCurve.Linear, TimeType.GameTime);
            EngineLoop.Run(0.5f);
            // Halfway through, the test expects x = 50, midway between 40 and 60, with y kept at
            // 0.
            Assert.Equal(50f, moved.transform.localPosition.x, 1);
            Assert.Equal(0f, moved.transform.localPosition.y, 1);

            // Sets the "menu" id while the object is inactive, so the id is already in place when
            // the object becomes active. Both animators made here share that id.
            ValAnimator Animator()
            {
                var go = new GameObject("Animator");
                go.SetActive(false);
                var animator = go.AddComponent<ValAnimator>();
                animator.id = "menu";
                go.SetActive(true);
                return animator;
            }
            var older = Animator();
            var newer = Animator();
            // Object.Destroy only takes effect at the end of the frame, hence the Frame call
            // before the lookup. The id must then still resolve to the newer animator.
            Object.Destroy(older.gameObject);
            EngineLoop.Frame();
            Assert.Same(newer, ValAnimator.GetById("menu"));
        }

        [Fact]
        public void CurvesRunFromZeroToOne()
        {
            // Every curve kind must start at exactly 0 and end at exactly 1, to four decimals.
            foreach (AnimatorCurveList kind in new[] { AnimatorCurveList.Linear, AnimatorCurveList.EaseIn, AnimatorCurveList.EaseOut, AnimatorCurveList.EaseInOut, AnimatorCurveList.SmoothestEaseInOut })
            {
                var curve = AnimatorCurve.getCurve(kind);
                Assert.Equal(0f, curve.process(0f), 4);
                Assert.Equal(1f, curve.process(1f), 4);
            }
            // EaseIn lags below the linear midpoint and EaseOut runs ahead of it. EaseInOut passes
            // exactly 0.5 at t = 0.5.
            Assert.True(AnimatorCurve.EaseIn.process(0.5f) < 0.5f);
            Assert.True(AnimatorCurve.EaseOut.process(0.5f) > 0.5f);
            Assert.Equal(0.5f, AnimatorCurve.EaseInOut.process(0.5f), 4);
        }

        [Fact]
        public void InspectorBuiltAnimationPlaysOnEnable()
        {
            PlayPastTutorial();
            var target = Target();
            // The target starts inactive, so enabling it later is what starts the animation.
            target.SetActive(false);
            var set = new GameObject("Set").AddComponent<ValAnimationSet>();
            set.animator = ValAnimator.GetById("gui");
            bool done = false;
            // An animation as the inspector stores it: Scale from (0, 0, 0) to (1, 1, 1) over 0.2
            // s, with its callback at normalised time 1, the end of the animation.
            var show = new ValAnimation
            {
                name = "show",
                target = target.transform,
                duration = 0.2f,
                callback = new UnityEngine.Events.UnityEvent(),
                normalisedCallbackTime = 1,
                initValue = new AnimationValue { attribute = Attribute.Scale, vector = new Vector4(0, 0, 0, 0) },
                value = new AnimationValue { attribute = Attribute.Scale, vector = new Vector4(1, 1, 1, 0) },
            };
            show.callback.AddListener(() => done = true);
            set.animations = new[] { show };
            // ValAnimateOnEnable finds the animation in the set by its name, so "show" must match
            // the entry's name.
            var onEnable = target.AddComponent<ValAnimateOnEnable>();
            onEnable.animator = set;
            onEnable.animation = "show";

            target.SetActive(true);
            // Right after enabling, the start value is already applied, before any frame has run.
            Assert.Equal(Vector3.zero, target.transform.localScale);
            // 0.5 s covers the 0.2 s duration with room to spare, so the scale reaches one and the
            // end callback has set done.
            EngineLoop.Run(0.5f);
            Assert.Equal(Vector3.one, target.transform.localScale);
            Assert.True(done);
        }
    }
}
