// Tricks, hazards and bonuses in play: trick scoring and labels, near miss, life, warnings, bonus pickups and effects.
using Bonusator;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameScene
    {
        /// <summary>
        /// These fields are filled by the Play methods below, most of them by PlayRunner on
        /// scene.player.
        /// </summary>
        public TrickManager tricks;
        public LifeControl life;
        public ShieldField shield;
        public FlashMode flash;
        public NearMiss nearMiss;
        public GuiComboHandler combo;
        public WarningControl warnings;
        public BonusManager bonuses;
        public BonusSpawner spawner;
        public BonusButtonConnector bonusButtons;
        public GuiCountdown countdown;
    }

    public static partial class Scenes
    {
        /// <summary>
        /// PlayRunner works on scene.player. The other three build their own objects on the canvas
        /// or under the root, reading scene.canvas, scene.root and scene.level.
        /// </summary>
        static void Play(GameScene scene)
        {
            PlayRunner(scene);
            PlayCombo(scene);
            PlayWarnings(scene);
            PlayBonuses(scene);
        }

        /// <summary>
        /// The runner's own parts: its trick scoring, the body that falling pieces hit, its ragdoll, shield and flash,
        /// and the zone around it in which a passing piece is a near miss.
        /// </summary>
        static void PlayRunner(GameScene scene)
        {
            var player = scene.player;
            scene.tricks = player.AddComponent<TrickManager>();

            // The layer is copied from the runner, so the body's collider sits on the same layer
            // as the player.
            var body = Child(player, "Body");
            body.layer = player.layer;
            var box = body.AddComponent<BoxCollider>();
            // A centre of 0.9 and a height of 1.8 make the box run from y = 0 to y = 1.8, 0.5 wide
            // and deep.
            box.center = new Vector3(0f, 0.9f, 0f);
            box.size = new Vector3(0.5f, 1.8f, 0.5f);
            // A Rigidbody with default settings makes the box a moving body in the physics engine.
            body.AddComponent<Rigidbody>();
            player.AddComponent<RagdollControl>();

            // The shield and flash effects are child objects switched off at start. ShieldField
            // and FlashMode on the runner hold references to them.
            var field = Child(player, "ShieldField");
            field.AddComponent<MeshRenderer>();
            field.SetActive(false);
            scene.shield = player.AddComponent<ShieldField>();
            scene.shield.field = field;
            var flash = Child(player, "FlashEffect");
            flash.AddComponent<ParticleSystem>();
            flash.SetActive(false);
            scene.flash = player.AddComponent<FlashMode>();
            scene.flash.effect = flash;

            var life = scene.life = player.AddComponent<LifeControl>();
            // LifeControl watches the "fallingcubes" layer, and the body's box is the only
            // collider in its Listeners.
            life.layerToDetect = LayerMask.GetMask("fallingcubes");
            life.Listeners = new Collider[] { box };
            life.particle = Child(player, "DeathParticles").AddComponent<ParticleSystem>();
            // An empty Renderer array is given rather than null.
            life.reference = new Renderer[0];

            var zone = Child(player, "NearMissZone");
            var trigger = zone.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            // The trigger is centred at y = 1 with size 2.5 × 3 × 2.5. It spans y −0.5 to 2.5 and
            // reaches 1 unit past the 0.5-wide body on each side, since (2.5 − 0.5) / 2 = 1.
            trigger.center = new Vector3(0f, 1f, 0f);
            trigger.size = new Vector3(2.5f, 3f, 2.5f);
            scene.nearMiss = zone.AddComponent<NearMiss>();
            scene.nearMiss.detectOnly = false;
        }

        /// <summary>The combo panel: the combo count, the total, two label lists taking turns, and the pool of trick labels.</summary>
        static void PlayCombo(GameScene scene)
        {
            var holder = Ui(scene.canvas, "Combo");
            var animation = holder.AddComponent<Animation>();
            // comboShow is the default clip. comboHide is added under the same name that
            // animationHideName holds, so the handler can play it by that name.
            animation.clip = new AnimationClip { name = "comboShow", length = 0.3f };
            animation.AddClip(new AnimationClip { name = "comboHide", length = 0.3f }, "comboHide");
            var combo = scene.combo = holder.AddComponent<GuiComboHandler>();
            combo.animationHideName = "comboHide";
            combo.lineHeight = 40f;
            combo.comboCounter = ComboText(holder, "ComboCount");
            combo.scoreCounter = ComboText(holder, "ComboScore");
            // objectToSend is the score counter's own transform. Deactivating it on the next line
            // therefore also hides the score counter.
            combo.objectToSend = (RectTransform)combo.scoreCounter.transform;
            combo.objectToSend.gameObject.SetActive(false);
            // Each list gets a CanvasGroup from ComboList.
            combo.comboList1 = ComboList(holder, "ComboList1");
            combo.comboList2 = ComboList(holder, "ComboList2");

            // This is the trick label template: a RectTransform, a one-second "trickLabel" clip,
            // and Trick and Score texts.
            var label = EngineLoop.NewPrefab("TrickLabel");
            label.AddComponent<RectTransform>();
            label.AddComponent<Animation>().clip = new AnimationClip { name = "trickLabel", length = 1f };
            var trickLabel = label.AddComponent<TrickLabel>();
            trickLabel.trick = Label(label, "Trick");
            trickLabel.score = Label(label, "Score");
            // The trick labels come from a pool of ten on TrickLabels.
            combo.labels = Ui(holder, "TrickLabels").AddComponent<TrickLabelManager>();
            combo.labels.count = 10;
            combo.labels.prefab = label;
        }

        /// <summary>
        /// Adds a GuiTextTMP next to a new label and returns it typed as TextEffect, the type of
        /// the combo and countdown fields.
        /// </summary>
        static TextEffect ComboText(GameObject parent, string name)
        {
            var text = Label(parent, name);
            return text.gameObject.AddComponent<GuiTextTMP>();
        }

        /// <summary>
        /// Gives the list a CanvasGroup and returns its transform cast to RectTransform. The cast
        /// throws if the transform is not a RectTransform.
        /// </summary>
        static RectTransform ComboList(GameObject parent, string name)
        {
            var list = Ui(parent, name);
            list.AddComponent<CanvasGroup>();
            return (RectTransform)list.transform;
        }

        /// <summary>The warnings of pieces falling onto the runner's column: one made for each step, turned to it, facing the camera.</summary>
        static void PlayWarnings(GameScene scene)
        {
            // The ring's radius comes from its circumference: circleSteps blocks of blockHeight
            // each, divided by 2π. For example, 32 steps of height 1 give a circumference of 32
            // and a radius of about 5.09.
            float radius = scene.level.circleSteps * scene.level.blockHeight / (Mathf.PI * 2f);
            var warning = EngineLoop.NewPrefab("PartWarning");
            warning.AddComponent<PartWarning>();
            var edge = Child(warning, "Edge");
            // The edge sits at that radius along local x and 0.5 up, so the sign lies on the
            // ring's surface measured from the warning's origin.
            edge.transform.localPosition = new Vector3(radius, 0.5f, 0f);
            var sign = Child(edge, "Sign");
            sign.AddComponent<MeshRenderer>();
            sign.AddComponent<WarningBlur>();
            var holder = new GameObject("Warnings");
            holder.transform.SetParent(scene.root, false);
            // WarningControl lives under scene.root and holds the warning prefab.
            scene.warnings = holder.AddComponent<WarningControl>();
            scene.warnings.warningPrefab = warning;
        }

        /// <summary>
        /// The bonuses: their effects, the catalogue tying each to its setup and pickup, the spawner of pickups on the
        /// ring, the countdown of timed effects, and the HUD buttons of the owned bonuses (store products 17, 19, 21).
        /// </summary>
        static void PlayBonuses(GameScene scene)
        {
            var holder = new GameObject("Bonuses");
            holder.transform.SetParent(scene.root, false);
            // The destroy effect's mask is the "fallingcubes" layer, the same one LifeControl
            // watches.
            var destroy = Effect<DestroyPieceHandler>(holder, "DestroyPiece");
            destroy.mask = LayerMask.GetMask("fallingcubes");
            scene.bonuses = holder.AddComponent<BonusManager>();
            // Destroy and Pause have no pickup (null), while Levels, Shield, Flash and Random each
            // get one. Random is written out in full, so no BonusSetup is loaded for it and its
            // bonus field is left unset.
            scene.bonuses.bonuses = new[]
            {
                Entry("Destroy", destroy, null),
                Entry("Pause", Effect<FallingPauseHandler>(holder, "FallingPause"), null),
                Entry("Levels", Effect<LevelsAdd>(holder, "LevelsAdd"), Pickup("LevelsPickup")),
                Entry("Shield", Effect<ActivateShield>(holder, "Shield"), Pickup("ShieldPickup")),
                Entry("Flash", Effect<ActivateFlash>(holder, "Flash"), Pickup("FlashPickup")),
                new Bonus { name = "Random", icon = new Sprite { name = "random" }, handler = Effect<RandomBonus>(holder, "Random"), inGameSpawnObject = Pickup("RandomPickup") },
            };
            scene.spawner = Child(holder, "Spawner").AddComponent<BonusSpawner>();
            // The spawner is a child object of Bonuses, with timeToNextSpawn set to 8.
            scene.spawner.timeToNextSpawn = 8f;

            // The countdown object carries a legacy Text and a GuiCountdown. Its child
            // CountdownNumber supplies the GuiTextTMP used as the animator.
            var countdown = Ui(scene.canvas, "BonusCountdown");
            var text = countdown.AddComponent<Text>();
            scene.countdown = countdown.AddComponent<GuiCountdown>();
            scene.countdown.text = text;
            scene.countdown.animator = ComboText(countdown, "CountdownNumber");

            var buttons = Ui(scene.canvas, "BonusButtons");
            scene.bonusButtons = buttons.AddComponent<BonusButtonConnector>();
            // There are three HUD buttons, in this order: destroy, pause and levels.
            scene.bonusButtons.buttons = new[] { HudButton(buttons, "BonusDestroy"), HudButton(buttons, "BonusPause"), HudButton(buttons, "BonusLevels") };
        }

        /// <summary>
        /// Adds a T to a new child named name, and gives it an empty graphicsToShow array rather
        /// than null.
        /// </summary>
        static T Effect<T>(GameObject holder, string name) where T : BonusHandler
        {
            var effect = Child(holder, name).AddComponent<T>();
            effect.graphicsToShow = new Graphic[0];
            return effect;
        }

        /// <summary>
        /// Loads the setup from Resources at "Bonuses/" + name, for example "Bonuses/Shield", and
        /// names the icon in lower case, "shield". Resources.Load returns null when the asset is
        /// missing, which leaves the bonus field null.
        /// </summary>
        static Bonus Entry(string name, BonusHandler handler, AbstractBonusPoint pickup)
        {
            return new Bonus
            {
                name = name,
                bonus = Resources.Load<BonusSetup>("Bonuses/" + name),
                icon = new Sprite { name = name.ToLowerInvariant() },
                handler = handler,
                inGameSpawnObject = pickup,
            };
        }

        /// <summary>A pickup on the ring: a trigger the runner or a falling cube enters, animated by spawn, used and destroy.</summary>
        static AbstractBonusPoint Pickup(string name)
        {
            // Each pickup is its own prefab. Its box collider is a trigger, so entering it raises
            // trigger events instead of blocking movement.
            var pickup = EngineLoop.NewPrefab(name);
            pickup.AddComponent<BoxCollider>().isTrigger = true;
            pickup.AddComponent<MeshRenderer>();
            var point = pickup.AddComponent<BonusPoint>();
            point.animator = pickup.AddComponent<Animator>();
            // The pickup's Animator controller starts in the "waiting" state.
            point.animator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Pickup", defaultState = "waiting" };
            return point;
        }

        static BonusButton HudButton(GameObject parent, string name)
        {
            var go = Ui(parent, name);
            var button = go.AddComponent<BonusButton>();
            button.icon = go.AddComponent<Image>();
            go.AddComponent<Button>();
            button.count = Ui(go, "Count").AddComponent<Text>();
            return button;
        }
    }
}
