// Stands in for Vintage Story's API (Vintagestory.API.Datastructures): a tree of named values kept in memory.
using System.Collections.Generic;
using Vintagestory.API.Common;

namespace Vintagestory.API.Datastructures
{
    public interface IAttribute
    {
    }

    public interface ITreeAttribute : IAttribute
    {
        IAttribute this[string key] { get; set; }
        bool HasAttribute(string key);
        ITreeAttribute GetTreeAttribute(string key);
        float GetFloat(string key, float defaultValue = 0);
        int GetInt(string key, int defaultValue = 0);
        bool GetBool(string key, bool defaultValue = false);
        ItemStack GetItemstack(string key, ItemStack defaultValue = null);
        void SetFloat(string key, float value);
        void SetInt(string key, int value);
        void SetBool(string key, bool value);
        void SetItemstack(string key, ItemStack itemstack);
        ITreeAttribute Clone();
    }

    public class TreeAttribute : ITreeAttribute
    {
        Dictionary<string, object> values = new Dictionary<string, object>();

        public IAttribute this[string key] { get => Get<IAttribute>(key, null); set => values[key] = value; }
        public bool HasAttribute(string key) => values.ContainsKey(key);
        public ITreeAttribute GetTreeAttribute(string key) => Get<ITreeAttribute>(key, null);
        public float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public bool GetBool(string key, bool defaultValue = false) => Get(key, defaultValue);
        public ItemStack GetItemstack(string key, ItemStack defaultValue = null) => Get(key, defaultValue);
        public void SetFloat(string key, float value) => values[key] = value;
        public void SetInt(string key, int value) => values[key] = value;
        public void SetBool(string key, bool value) => values[key] = value;
        public void SetItemstack(string key, ItemStack itemstack) => values[key] = itemstack;
        /// <summary>
        /// Copies only the dictionary, so stored item stacks are shared between the copies, where
        /// the game's TreeAttribute clones each value.
        /// </summary>
        public ITreeAttribute Clone() => new TreeAttribute { values = new Dictionary<string, object>(values) };

        T Get<T>(string key, T defaultValue) => values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
    }
}
