// Stand-in for Unity's Instantiate: copies objects by their serialized fields, remapping references inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Cloner).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcRoot == null) return CloneAsset(original, map);

            GameObject root = Shell(srcRoot, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
                else if (pair.Key is Transform st && st.GetType() != typeof(Transform)) CopyFields(st, (Transform)pair.Value, map);

            Transform t = root.m_Transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldSpace && position == null)
                {
                    t.position = srcRoot.m_Transform.position;
                    t.rotation = srcRoot.m_Transform.rotation;
                }
            }
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;
            root.m_IsAsset = false;
            if (parent == null) root.m_Scene = SceneManagement.SceneManager.ActiveSceneData;
            root.RefreshLive();
            return (Object)map[original];
        }

        // Copies the GameObject tree (names, tags, layers, active flags, transforms) and creates blank components.
        static GameObject Shell(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name, true);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer; go.isStatic = src.isStatic;
            go.SetActiveSilently(src.activeSelf);
            Transform st = src.m_Transform;
            if (st.GetType() != typeof(Transform)) go.AddComponent(st.GetType());
            go.m_Transform.localPosition = st.localPosition; go.m_Transform.localRotation = st.localRotation; go.m_Transform.localScale = st.localScale;
            map[st] = go.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject cc = Shell(child.m_GameObject, map);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
                cc.m_IsAsset = false;
            }
            return go;
        }

        static Object CloneAsset(Object original, Dictionary<object, object> map)
        {
            Type type = original.GetType();
            Object copy;
            try { copy = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { copy = (Object)RuntimeHelpers.GetUninitializedObject(type); copy.AssignNewId(); }
            map[original] = copy;
            copy.name = original.name + "(Clone)";
            CopyFields(original, copy, map);
            if (copy is ScriptableObject so) so.Activate();
            return copy;
        }

        static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        static void BeforeSerialize(object src)
        {
            if (src is ISerializationCallbackReceiver r) { try { r.OnBeforeSerialize(); } catch (Exception e) { PlayerLoop.Report(e); } }
        }
        static void AfterDeserialize(object dst)
        {
            if (dst is ISerializationCallbackReceiver r) { try { r.OnAfterDeserialize(); } catch (Exception e) { PlayerLoop.Report(e); } }
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            BeforeSerialize(src);
            for (Type t = src.GetType(); t != null && !IsCoreBase(t); t = t.BaseType)
            {
                bool engine = t.Assembly == s_Engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!(engine ? !f.IsLiteral : IsSerialized(f))) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), engine, map, depth));
                }
            }
            AfterDeserialize(dst);
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !f.IsDefined(typeof(SerializeReference), false)) return false;
            return IsSerializableType(f.FieldType, 0);
        }

        internal static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && IsSerializableType(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], 1);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (t.Assembly == s_Engine) return true;
            if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object value, bool engine, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || value is Type || value is MemberInfo) return value;
            if (depth > 8) return engine ? value : null;
            if (value is Array arr)
            {
                if (arr.Rank != 1) return arr.Clone();
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), engine, map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value, copy = (IList)Activator.CreateInstance(t);
                foreach (object item in src) copy.Add(CloneValue(item, engine, map, depth + 1));
                return copy;
            }
            if (value is IDictionary dict && engine)
            {
                IDictionary copy;
                try { copy = (IDictionary)Activator.CreateInstance(t); } catch { return value; }
                foreach (DictionaryEntry e in dict) copy[e.Key] = CloneValue(e.Value, true, map, depth + 1);
                return copy;
            }
            if (t.Assembly == s_Engine && t.IsValueType && !HasObjectFields(t)) return value;
            bool engineType = t.Assembly == s_Engine;
            if (!engineType && !t.IsDefined(typeof(SerializableAttribute), false)) return engine ? value : null;
            if (engineType && t.Namespace != null && !t.Namespace.StartsWith("UnityEngine")) return value;
            object clone = RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType)
            {
                try { clone = Activator.CreateInstance(t, true); } catch { }
            }
            map[value] = clone;
            CopyPlain(value, clone, engineType, map, depth + 1);
            return clone;
        }

        static bool HasObjectFields(Type t)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsValueType) return true;
            return false;
        }

        // Field copy for plain (non-Object) serializable classes and structs.
        static void CopyPlain(object src, object dst, bool engine, Dictionary<object, object> map, int depth)
        {
            if (!engine) BeforeSerialize(src);
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsLiteral) continue;
                    if (!engine && !IsSerialized(f)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), engine, map, depth));
                }
            if (!engine) AfterDeserialize(dst);
        }
    }
}
