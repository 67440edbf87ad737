using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Models;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Common
{
    /// <summary>
    /// The game's shared helpers: translated and prompt texts, distances and facing, random numbers,
    /// component lookups up the hierarchy, collider and material switches, loot, and logging.
    /// Percentages are on a 0..100 scale.
    /// </summary>
    public static class Helper
    {
        #region Texts

        /// <summary>
        /// The keyword's text in the game's language, through the translation cache.
        /// </summary>
        public static string Translate(this Keyword keyword)
        {
            return Cache.Translate(keyword);
        }

        /// <summary>
        /// The text of a keyword given by its table id, as items keep their title keyword.
        /// </summary>
        public static string Translate(this int keywordId)
        {
            return Cache.Translate(keywordId);
        }

        /// <summary>
        /// The keyword's text in the given language, read from the data each time.
        /// </summary>
        public static string TranslateNonCached(Keyword keyword, Language language)
        {
            return DataLayer.Translate(keyword, language);
        }

        /// <summary>
        /// A prompt: the message keyword's text is a format whose {0} is the button's glyph for
        /// the device in use and whose {1} is the action's text ("Press {0} to {1}"). A "{0}" in
        /// the action's own text is kept for the caller to fill.
        /// </summary>
        public static string GetInteractionText(Keyword message, Keyword action, Buttons button)
        {
            return string.Format(Translate(message), InputListener.instance.GetBindingKeyIcon(button.ToString()), Translate(action));
        }

        /// <summary>
        /// "I need ..." for a missing item: the INeedThat text is a format whose {0} is the item's
        /// name.
        /// </summary>
        public static string INeedThat(string itemName)
        {
            return string.Format(Translate(Keyword.INeedThat), itemName);
        }

        /// <summary>
        /// The item's info popup text: its title, its special info, then its type, damage, state
        /// and price lines, or for a crew member the crew's health, hunger, thirst and morale.
        /// </summary>
        public static string GetItemRichInfoText(Item item, float price, bool showCrewState = false, CrewStateManager crewState = null)
        {
            var lines = new List<string>();
            lines.Add($"<b>{item.Title}</b>");

            if (!string.IsNullOrEmpty(item.SpecialInfo))
            {
                lines.Add(item.SpecialInfo);
            }

            if (showCrewState && crewState != null)
            {
                lines.Add($"{Translate(Keyword.Health)}: {crewState.GetHealthPerc():0}%");
                lines.Add($"{Translate(Keyword.Hunger)}: {crewState.GetHungerPerc():0}%");
                lines.Add($"{Translate(Keyword.Thirst)}: {crewState.GetThirstPerc():0}%");
                lines.Add($"{Translate(Keyword.Morale)}: {crewState.GetMoralePerc():0}%");
            }
            else
            {
                if (item.ItemType != ItemType.NPC)
                {
                    lines.Add($"{Translate(Keyword.Type)}: {Translate(item.ItemTypeKeywordId)}");
                }
                if (item.Damage > 0)
                {
                    lines.Add($"{Translate(Keyword.Damage)}: {item.Damage}");
                }
                if (item.ShowLifeBar)
                {
                    lines.Add($"{Translate(Keyword.State)}: {GetPercFloat(item.TotalLifeTime, item.CurrentLifeTime):0}%");
                }
            }

            if (price > 0)
            {
                lines.Add($"{Translate(Keyword.Price)}: {price:0}");
            }

            return string.Join("\n", lines);
        }

        /// <summary>
        /// Writes the message into the text and fits the background to it: a line of n characters
        /// is taken as n half font sizes wide and 1.2 font sizes high, with half a font size of
        /// margin on each side. Rich-text tags take no room; each line break or &lt;br&gt; starts a
        /// line. Whether the background shows is left to the caller.
        /// </summary>
        public static void SetTextMeshProUGUI(this string message, ref Image background, ref TextMeshProUGUI text)
        {
            text.SetText(message);

            RectTransform backgroundRect = background.rectTransform;
            if (backgroundRect == null)
            {
                return;
            }

            string[] lines = Regex.Replace(message ?? "", "<br>", "\n", RegexOptions.IgnoreCase).Split('\n');
            int longestLine = 0;
            foreach (string line in lines)
            {
                longestLine = Math.Max(longestLine, Regex.Replace(line, "<[^>]*>", "").Length);
            }
            float margin = text.fontSize * 0.5f;
            backgroundRect.sizeDelta = new Vector2(longestLine * text.fontSize * 0.5f + 2 * margin, lines.Length * text.fontSize * 1.2f + 2 * margin);
        }

        /// <summary>
        /// A name for a file made at that moment, down to the millisecond: "yyyy-MM-dd_HH-mm-ss-fff".
        /// </summary>
        public static string ConvertDateTimeToString(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd_HH-mm-ss-fff", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string[] GetEnumNames<T>() where T : Enum
        {
            return Enum.GetNames(typeof(T));
        }

        #endregion Texts

        #region Numbers

        /// <summary>
        /// value as a percentage of total; 0 when total is 0.
        /// </summary>
        public static float GetPercFloat(float total, float value)
        {
            if (total == 0)
            {
                return 0f;
            }
            return value / total * 100f;
        }

        /// <summary>
        /// The item's remaining life as a percentage of its full life.
        /// </summary>
        public static float GetPercOfLifeTime(ItemBase itemBase)
        {
            return GetPercFloat(itemBase.item.TotalLifeTime, itemBase.item.CurrentLifeTime);
        }

        /// <summary>
        /// True when value lies between the two bounds, both included, in either order.
        /// </summary>
        public static bool CheckForBetween(float value, float bound1, float bound2)
        {
            return value >= Math.Min(bound1, bound2) && value <= Math.Max(bound1, bound2);
        }

        public static int Clamp(int value, int min, int max)
        {
            return Mathf.Clamp(value, min, max);
        }

        /// <summary>
        /// A whole number from min to max, both included.
        /// </summary>
        public static int GetRandomInt(int min, int max)
        {
            return UnityEngine.Random.Range(min, max + 1);
        }

        public static float GetRandomFloat(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// A whole number from min to max, both included, other than exclude (unless it is the
        /// only one there).
        /// </summary>
        public static int RandomUnique(int min, int max, int exclude)
        {
            if (min >= max)
            {
                return min;
            }
            int result;
            do
            {
                result = GetRandomInt(min, max);
            }
            while (result == exclude);
            return result;
        }

        /// <summary>
        /// value varied at random by up to rangePercent percent either way, e.g. 20 with 25 gives
        /// 15 to 25.
        /// </summary>
        public static int GetInRange(int value, int rangePercent)
        {
            int range = value * rangePercent / 100;
            return GetRandomInt(value - range, value + range);
        }

        #endregion Numbers

        #region Positions

        public static float GetDistance(this Vector3 from, Vector3 to)
        {
            return Vector3.Distance(from, to);
        }

        /// <summary>
        /// True when the two points are at most distance apart.
        /// </summary>
        public static bool CheckDistance(this Vector3 from, Vector3 to, float distance)
        {
            return GetDistance(from, to) <= distance;
        }

        /// <summary>
        /// True when the transform faces the target: the cosine of the angle between its forward
        /// and the direction to the target is at least accuracy (0 means anywhere in front, 1
        /// straight ahead). With ignoreHeight both are taken on the horizontal plane.
        /// </summary>
        public static bool IsLookingThat(Transform transform, Vector3 target, bool ignoreHeight = false, float accuracy = 0f)
        {
            Vector3 forward = transform.forward;
            Vector3 direction = target - transform.position;
            if (ignoreHeight)
            {
                forward.y = 0;
                direction.y = 0;
            }
            return Vector3.Dot(forward.normalized, direction.normalized) >= accuracy;
        }

        /// <summary>
        /// How straight ahead of the transform the target is: 100 dead ahead, falling to 0 at the
        /// side and staying 0 behind.
        /// </summary>
        public static float GetPercentageOfLook(Transform transform, Vector3 target)
        {
            return Math.Max(0f, Vector3.Dot(transform.forward, (target - transform.position).normalized)) * 100f;
        }

        public static DirectionSide GetSideOf(Vector3 target, Vector3 origin, Vector3 forward, Vector3 up)
        {
            return GetSideOf(target, origin, forward, up, 0f, 0f);
        }

        public static DirectionSide GetSideOf(Vector3 target, Vector3 origin, Vector3 forward, Vector3 up, float frontBuffer)
        {
            return GetSideOf(target, origin, forward, up, frontBuffer, frontBuffer);
        }

        /// <summary>
        /// Which side of the heading (forward, with up as the vertical) the target is on. A target
        /// ahead whose sideways distance from the heading line is within leftBuffer on the left or
        /// rightBuffer on the right counts as Front; so does one exactly on the line.
        /// </summary>
        public static DirectionSide GetSideOf(Vector3 target, Vector3 origin, Vector3 forward, Vector3 up, float leftBuffer, float rightBuffer)
        {
            Vector3 offset = target - origin;
            Vector3 right = Vector3.Cross(up, forward).normalized;
            float sideways = Vector3.Dot(offset, right);
            bool isAhead = Vector3.Dot(offset, forward) > 0;

            if (sideways > 0 && !(isAhead && sideways <= rightBuffer))
            {
                return DirectionSide.Right;
            }
            if (sideways < 0 && !(isAhead && -sideways <= leftBuffer))
            {
                return DirectionSide.Left;
            }
            return DirectionSide.Front;
        }

        /// <summary>
        /// The index of the point nearest to position; -1 for no points.
        /// </summary>
        public static int GetNearestPatrolPointIndex(Vector3 position, List<Vector3> points)
        {
            int nearestIndex = -1;
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < points.Count; i++)
            {
                float distance = GetDistance(position, points[i]);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearestIndex = i;
                }
            }
            return nearestIndex;
        }

        /// <summary>
        /// Turns the transform upright (no pitch or roll, same heading), a step of speed times the
        /// frame time each frame, for at most maxTime seconds, and then sets it upright.
        /// </summary>
        public static IEnumerator RotateUpSingleAsync(Transform transform, float maxTime, float speed)
        {
            Quaternion upright = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
            float time = 0f;
            while (time < maxTime && Quaternion.Angle(transform.rotation, upright) > 0.1f)
            {
                time += Time.deltaTime;
                transform.rotation = Quaternion.Slerp(transform.rotation, upright, speed * Time.deltaTime);
                yield return null;
            }
            transform.rotation = upright;
        }

        /// <summary>
        /// Gives the transform the new rotation while the pivot (a transform that moves with it)
        /// stays where it is in the world.
        /// </summary>
        public static void RotateAround(Transform transform, Transform pivot, Quaternion rotation)
        {
            Vector3 pivotPosition = pivot.position;
            Vector3 pivotOffset = Quaternion.Inverse(transform.rotation) * (pivotPosition - transform.position);
            transform.rotation = rotation;
            transform.position = pivotPosition - rotation * pivotOffset;
        }

        #endregion Positions

        #region Components

        /// <summary>
        /// The T on the transform's object or, failing that, on the nearest parent that has one.
        /// </summary>
        public static T GetComponent<T>(Transform transform) where T : Component
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                T component = current.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// The T highest up the object's hierarchy: on the object or its parents, the one nearest
        /// the root.
        /// </summary>
        public static T FindRootComponent<T>(GameObject gameObject) where T : Component
        {
            T found = null;
            for (Transform current = gameObject.transform; current != null; current = current.parent)
            {
                T component = current.GetComponent<T>();
                if (component != null)
                {
                    found = component;
                }
            }
            return found;
        }

        /// <summary>
        /// Each T whose colliders (on it or its children) in the layers of layerMask are within
        /// radius of position, once.
        /// </summary>
        public static List<T> GetComponents<T>(Vector3 position, float radius, int layerMask) where T : Component
        {
            var result = new List<T>();
            foreach (Collider collider in Physics.OverlapSphere(position, radius, layerMask))
            {
                T component = GetComponent<T>(collider.transform);
                if (component != null && !result.Contains(component))
                {
                    result.Add(component);
                }
            }
            return result;
        }

        /// <summary>The object's own colliders; a child that its scripts switch (a held blade's edge) keeps
        /// its own state.</summary>
        public static void SetAllCollidersEnable(GameObject gameObject, bool isEnabled)
        {
            foreach (Collider collider in gameObject.GetComponents<Collider>())
            {
                collider.enabled = isEnabled;
            }
        }

        public static void SetAllCollidersTriger(GameObject gameObject, bool isTrigger)
        {
            foreach (Collider collider in gameObject.GetComponentsInChildren<Collider>(true))
            {
                collider.isTrigger = isTrigger;
            }
        }

        /// <summary>
        /// Sets the colliders' trigger flag and moves their objects to the named layer.
        /// </summary>
        public static void SetAllCollidersTriger(Collider[] colliders, bool isTrigger, string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            foreach (Collider collider in colliders)
            {
                collider.isTrigger = isTrigger;
                collider.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// Destroys every child of the object, which stays.
        /// </summary>
        public static void ClearGameObject(ref GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        #endregion Components

        #region Materials

        /// <summary>
        /// Every renderer under the object draws all its parts with the one material.
        /// </summary>
        public static void SetMaterial(GameObject gameObject, Material material)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                var materials = new Material[renderer.sharedMaterials.Length];
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = material;
                }
                renderer.sharedMaterials = materials;
            }
        }

        /// <summary>
        /// Every renderer under the object takes the given materials.
        /// </summary>
        public static void SetMaterials(GameObject gameObject, Material[] materials)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sharedMaterials = materials;
            }
        }

        /// <summary>
        /// Every renderer under the object casts shadows as mode says; by default none.
        /// </summary>
        public static void SetShadowCastingMode(GameObject gameObject, ShadowCastingMode mode = ShadowCastingMode.Off)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.shadowCastingMode = mode;
            }
        }

        /// <summary>
        /// Fades the material's colour alpha from where it is to alpha over duration seconds.
        /// </summary>
        public static IEnumerator FadeMaterialInOut(Material material, float alpha, float duration)
        {
            Color color = material.color;
            float startAlpha = color.a;
            float time = 0f;
            while (time < duration)
            {
                time += Time.deltaTime;
                color.a = Mathf.Lerp(startAlpha, alpha, time / duration);
                material.color = color;
                yield return null;
            }
            color.a = alpha;
            material.color = color;
        }

        #endregion Materials

        #region Items

        /// <summary>
        /// Weapons and key objects are what a body or a wreck can be looted for.
        /// </summary>
        public static bool IsLootableItemType(ItemType itemType)
        {
            return itemType == ItemType.Weapon || itemType == ItemType.Object;
        }

        /// <summary>
        /// What the item drops, from the ItemDrop table: each drop row's child item with an amount
        /// drawn from its range (both ends included); rows that draw 0 give nothing.
        /// </summary>
        public static List<Item> GetDroppedItemList(ItemId itemId)
        {
            var result = new List<Item>();
            foreach (DropItemModel drop in Cache.GetDropItems(itemId))
            {
                int amount = GetRandomInt(drop.MinAmount, drop.MaxAmount);
                if (amount > 0)
                {
                    result.Add(new Item(drop.ChildItemId, amount));
                }
            }
            return result;
        }

        /// <summary>
        /// Makes a dead body lootable: adds its drops and the lootable items it carries (the active
        /// item objects under transform) to its drop list. True when there is anything to loot.
        /// </summary>
        public static bool PrepareLootItems(ItemBase itemBase, Transform transform)
        {
            if (itemBase.DropItemList == null)
            {
                itemBase.DropItemList = new List<Item>();
            }

            itemBase.DropItemList.AddRange(GetDroppedItemList(itemBase.itemId));

            foreach (ItemBase carried in transform.GetComponentsInChildren<ItemBase>())
            {
                if (carried != itemBase && carried.item != null && IsLootableItemType(carried.item.ItemType))
                {
                    itemBase.DropItemList.Add(carried.item);
                }
            }

            return itemBase.DropItemList.Count > 0;
        }

        #endregion Items

        #region Log

        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            Debug.LogWarning(message);
        }

        public static void LogError(object message)
        {
            Debug.LogError(message);
        }

        #endregion Log
    }
}
