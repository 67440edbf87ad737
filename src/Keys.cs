/*
 * Central store of names, hashes and identifiers shared across the game, grouped by nested classes
 * so callers write paths such as Keys.Tags.Player. Most entries are const strings. The shader and
 * animator entries are static ints computed once, on first use of their class, by
 * Shader.PropertyToID and Animator.StringToHash, so callers reuse a precomputed ID instead of
 * hashing text on each call. The compiler does not check any of these strings against the shader
 * properties, animator parameters, tags, layers, scenes or mixer parameters they name.
 */
using UnityEngine;

public class Keys
{
    /// <summary>
    /// Property IDs for sky, horizon, cloud and top and bottom colours; Material and Shader setters
    /// accept this int in place of the name.
    /// </summary>
    public class TimeManager
    {
        public static int SkyColorTop = Shader.PropertyToID ("_SkyColorTop");
        public static int SkyColorBottom = Shader.PropertyToID ("_SkyColorBottom");
        public static int HorizonColor = Shader.PropertyToID ("_HorizonColor");
        public static int CloudColor = Shader.PropertyToID ("_CloudColor");
        public static int TopColor = Shader.PropertyToID ("_TopColor");
        public static int BottomColor = Shader.PropertyToID ("_BottomColor");
    }

    /// <summary>
    /// Event names in nested groups for effects and player events; being const, they are copied
    /// into calling code at compile time.
    /// </summary>
    public class Events
    {
        public class Fx
        {
            public const string PlayUISound = "PlayUISound";
            public const string PlayUIMusicSound = "PlayUIMusicSound";
            public const string PlayHumanSound = "PlayHumanSound";
            public const string PlayMovementSound = "PlayMovementSound";
            public const string PlayEnvorimentSound = "PlayEnvorimentSound";
            public const string PlayAnimalSound = "PlayAnimalSound";
            public const string PlayWeaponSound = "PlayWeaponSound";
            public const string PlayHumanCondintionSound = "PlayHumanCondintionSound";
            public const string SpawnGroundDust = "SpawnGroundDust";
        }

        public class Player
        {
            public const string Damaged = "Damaged";
        }
    }

    /// <summary>
    /// Six-digit hex RGB strings without a leading '#', which has to be added where a parser or
    /// rich-text tag expects it.
    /// </summary>
    public class Color
    {
        public const string Red = "E52D2D";
        public const string Yellow = "FFDC00";
        public const string LightGreen = "00E500";
        public const string Orange = "FFA500";
        public const string DarkGreen = "229F2A";
        public const string White = "FFFFFF";
        public const string BrownLight = "FFE8B7";
    }

    /// <summary>
    /// Each icon name maps to a distinct single-digit string, 0 through 5, so no two icons share a
    /// value.
    /// </summary>
    public class QuestSpriteIcons
    {
        public const string Tick = "0";
        public const string SquarePoint = "1";
        public const string CrossSwords = "2";
        public const string Hand = "3";
        public const string Person = "4";
        public const string NavigationPoint = "5";
    }

    public class AudioMixer
    {
        /// <summary>
        /// Mixer parameter names; AudioMixer.SetFloat and GetFloat find a parameter only if it was
        /// exposed under exactly this name.
        /// </summary>
        public class Parameters
        {
            public const string AmbianceLowpassCutoffFreq = "AmbianceLowpassCutoffFreq";
            public const string AmbiancePitchShifterPitch = "AmbiancePitchShifterPitch";

            public const string Master_Volume = "Master_Volume";
            public const string Music_Volume = "Music_Volume";
            public const string Ambiance_Volume = "Ambiance_Volume";
            public const string Game_Volume = "Game_Volume";
            public const string UI_Volume = "UI_Volume";
        }
    }

    public class Animator
    {
        /// <summary>
        /// Plain string, unlike the hashed entries; Player.EmptyState hashes this same text, so
        /// renaming it changes both together.
        /// </summary>
        public static string EmptyState = "EmptyState";

        public class Player
        {
            /// <summary>
            /// These hashes are static but not readonly, so other code could reassign them; being
            /// non-constant, they also cannot serve as switch case labels.
            /// </summary>
            public static int SpeedVertical = UnityEngine.Animator.StringToHash ("SpeedVertical");
            public static int SpeedHorizontal = UnityEngine.Animator.StringToHash ("SpeedHorizontal");
            public static int VerticleSpeed = UnityEngine.Animator.StringToHash ("VerticleSpeed");
            public static int CombatVertical = UnityEngine.Animator.StringToHash ("CombatVertical");
            public static int CombatHorizontal = UnityEngine.Animator.StringToHash ("CombatHorizontal");
            public static int Forward = UnityEngine.Animator.StringToHash ("Forward");
            public static int IsCarrying = UnityEngine.Animator.StringToHash ("IsCarrying");

            /// <summary>
            /// Reading Keys.Animator.EmptyState here runs the outer class's static initializer
            /// first, so the hash is taken of the assigned text.
            /// </summary>
            public static int EmptyState = UnityEngine.Animator.StringToHash (Keys.Animator.EmptyState);

            /// <summary>
            /// Animator layer indices counted from Base = 0; they must follow the layer order of
            /// the controller they are used with.
            /// </summary>
            public class Layers
            {
                public static int Base = 0;
                public static int BothHands = 1;
                public static int RightHandWithHead = 2;
                public static int UpperBody = 3;
                public static int BothHandsWithHead = 4;
            }
        }

        /// <summary>
        /// Several names repeat Player ones (IsCarrying, CombatVertical, CombatHorizontal); equal
        /// text gives equal hashes, so those pairs hold the same values.
        /// </summary>
        public class NPC
        {
            public static int Speed = UnityEngine.Animator.StringToHash ("Speed");
            public static int SpeedDirection = UnityEngine.Animator.StringToHash ("SpeedDirection");

            public static int Farming = UnityEngine.Animator.StringToHash ("Farming");
            public static int Fishing = UnityEngine.Animator.StringToHash ("Fishing");
            public static int FixHigh = UnityEngine.Animator.StringToHash ("FixHigh");
            public static int FixLow = UnityEngine.Animator.StringToHash ("FixLow");
            public static int HummeringLow = UnityEngine.Animator.StringToHash ("HummeringLow");
            public static int ChopTree = UnityEngine.Animator.StringToHash ("ChopTree");
            public static int CraftTable = UnityEngine.Animator.StringToHash ("CraftTable");
            public static int KnifeCutLow = UnityEngine.Animator.StringToHash ("KnifeCutLow");

            public static int IsFemale = UnityEngine.Animator.StringToHash ("IsFemale");
            public static int IsCarrying = UnityEngine.Animator.StringToHash ("IsCarrying");
            public static int IsInjured = UnityEngine.Animator.StringToHash ("IsInjured");

            public static int IsHoldingSword = UnityEngine.Animator.StringToHash ("IsHoldingSword");
            public static int IsHoldingGun = UnityEngine.Animator.StringToHash ("IsHoldingGun");
            public static int CombatVertical = UnityEngine.Animator.StringToHash ("CombatVertical");
            public static int CombatHorizontal = UnityEngine.Animator.StringToHash ("CombatHorizontal");
            public static int Death = UnityEngine.Animator.StringToHash ("Death");
            public static int Attack = UnityEngine.Animator.StringToHash ("Attack");
            public static int IsUnderAttack = UnityEngine.Animator.StringToHash ("IsUnderAttack");
            public static int IsDamaged = UnityEngine.Animator.StringToHash ("IsDamaged");
            public static int AnimationType = UnityEngine.Animator.StringToHash ("AnimationType");
            public static int IsScared = UnityEngine.Animator.StringToHash ("IsScared");
            public static int Damaged = UnityEngine.Animator.StringToHash ("Damaged");
            public static int Surrender = UnityEngine.Animator.StringToHash ("Surrender");
        }

        /// <summary>
        /// Animal parameters grouped per species, one class for the shark and one for the crab.
        /// </summary>
        public class Animal
        {
            public class Shark
            {
                public static int IsAttacking = UnityEngine.Animator.StringToHash ("IsAttacking");
                public static int Death = UnityEngine.Animator.StringToHash ("Death");
                public static int Bite = UnityEngine.Animator.StringToHash ("Bite");
                public static int GetDamaged = UnityEngine.Animator.StringToHash ("GetDamaged");
                public static int IsBitingRaft = UnityEngine.Animator.StringToHash ("IsBitingRaft");
            }

            public class Crab
            {
                public static int IsMoving = UnityEngine.Animator.StringToHash ("IsMoving");
            }
        }
    }

    /// <summary>
    /// Scene names; loading a scene by name requires it to be in the build settings.
    /// </summary>
    public class Scenes
    {
        public const string MainMenu = "MainMenu";
        public const string Intro = "Intro";
        public const string Base = "Base";
        public const string Outro = "Outro";
    }

    /// <summary>
    /// Tag names; each must also be defined in the project's tag list before objects can carry it.
    /// </summary>
    public class Tags
    {
        public const string Ground = "Ground";
        public const string Wooden = "Wooden";
        public const string Stone = "Stone";
        public const string Weapon = "Weapon";
        public const string WeaponPassive = "WeaponPassive";
        public const string RangedWeapon = "RangedWeapon";
        public const string RangedWeaponPassive = "RangedWeaponPassive";
        public const string Player = "Player";
        public const string Water = "Water";
        public const string Fish = "Fish";
        public const string RightHandPoint = "RightHandPoint";
        public const string LeftHandPoint = "LeftHandPoint";
        public const string HipsPoint = "HipsPoint";
        public const string CarryableHandlePoint = "CarryableHandlePoint";
        public const string DockPoint = "DockPoint";
        public const string NpcShipDockPoint = "NpcShipDockPoint";
        public const string Ladder = "Ladder";
        public const string Key = "Key";
        public const string LinkPoint = "LinkPoint";
        public const string Npc = "Npc";
        public const string HiddenTreasure = "HiddenTreasure";
        public const string WetSurface = "WetSurface";
    }

    /// <summary>
    /// Layer names, not numbers; LayerMask.NameToLayer or LayerMask.GetMask turns them into an
    /// index or mask for physics queries.
    /// </summary>
    public class Layers
    {
        public const string RaftOrShip = "RaftOrShip";
        public const string Player = "Player";
        public const string Default = "Default";
        public const string Map = "Map";
        public const string Npc = "Npc";
        public const string Building = "Building";
        public const string Ground = "Ground";
        public const string Water = "Water";
    }

    public class Strings
    {
        public const string selected = "selected";
        public const string unselected = "unselected";
        /// <summary>
        /// Bracketed token; replacing it in text matches only the exact string, brackets included.
        /// </summary>
        public const string ZoneTypeReplacer = "[ZoneType]";

        public const string SurfaceRight = "SurfaceRight";
        public const string SurfaceLeft = "SurfaceLeft";
        public const string Underwater = "Underwater";
        public const string envorimentFileInitial = "environment_";

        /// <summary>
        /// Web addresses for external store, community, video, social and studio pages.
        /// </summary>
        public const string SteamPageUrl = "https://store.example/app/000000";
        public const string DiscordUrl = "https://chat.example/invite/example";
        public const string YouTubeUrl = "https://video.example/channel/example-channel";
        public const string FacebookUrl = "https://social.example/example-game";
        public const string WebSiteUrl = "http://studio.example/example-game/";
    }

    public class PlayerPrefs
    {
        /// <summary>
        /// Key name for the PlayerPrefs entry about key rebinds.
        /// </summary>
        public const string KeyRebinds = "KeyRebinds";
    }

    /// <summary>
    /// Unlike every other entry here these are instance fields, so reading them needs new
    /// Keys.InputActions.Gameplay(), and each instance holds its own changeable copies.
    /// </summary>
    public class InputActions
    {
        public class Gameplay
        {
            public string Up = "Up";
            public string Down = "Down";
            public string Left = "Left";
            public string Right = "Right";
        }
    }
}
