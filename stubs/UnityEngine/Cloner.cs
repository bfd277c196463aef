// Stand-in for Unity's Instantiate (engine, not rebuilt): deep clone of a hierarchy with serialized fields copied and references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly engineAssembly = typeof(Object).Assembly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if ((object)src == null && original is Component) src = ((Component)original).gameObject;
			if ((object)src == null) {
				var copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(src, null, map, pairs);
			foreach (var p in pairs) CopyComponent(p.Key, p.Value, map);
			root.name = src.name + "(Clone)";
			var rt = root.transform;
			if ((object)src.transform.parentTransform != null) {
				rt.position = src.transform.position;
				rt.rotation = src.transform.rotation;
			}
			if (position.HasValue) rt.position = position.Value;
			if (rotation.HasValue) rt.rotation = rotation.Value;
			Engine.Refresh(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.SetActiveRaw(src.activeSelf);
			map[src] = go;
			var t = go.transform;
			t.SetParentRaw(parent);
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (var c in src.components) {
				if (c.destroyed) continue;
				var nc = c is Transform ? t : go.AttachRaw(c.GetType());
				map[c] = nc;
				if (!(c is Transform)) pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (var child in src.transform.children)
				if (!child.destroyed) CloneTree(child.gameObject, t, map, pairs);
			return go;
		}

		static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour) ((Behaviour)dst).enabledFlag = ((Behaviour)src).enabledFlag;
			foreach (var f in Fields(src.GetType())) {
				bool engine = f.DeclaringType.Assembly == engineAssembly;
				object v;
				if (TryCopy(f.GetValue(src), f.FieldType, engine, map, 0, out v)) f.SetValue(dst, v);
			}
		}

		// Instance fields below the engine base classes: every non-[NonSerialized] one for engine types,
		// public or [SerializeField] ones (not readonly) for game types.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (fieldCache.TryGetValue(type, out result)) return result;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Flags)) {
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (t.Assembly != engineAssembly && !IsSerialized(f)) continue;
					list.Add(f);
				}
			result = list.ToArray();
			fieldCache[type] = result;
			return result;
		}

		// A game field Unity serializes: public or [SerializeField], not readonly.
		internal static bool IsSerialized(FieldInfo f) { return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)); }
		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// An array or List<> of type t (element type et) holding item(i) for each i below n.
		internal static IList NewList(Type t, Type et, int n, Func<int, object> item)
		{
			IList list = t.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(t);
			for (int i = 0; i < n; i++) {
				object e = item(i);
				if (t.IsArray) list[i] = e; else list.Add(e);
			}
			return list;
		}

		// Copies a value the way serialization would; false means a game field Unity would not serialize (left as constructed).
		static bool TryCopy(object v, Type type, bool engine, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (typeof(Object).IsAssignableFrom(type)) {
				Object o = v as Object, m;
				if ((object)o != null && map.TryGetValue(o, out m)) result = m;
				return true;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
			if (type.IsArray || IsList(type)) {
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				if (!engine && (et.IsArray || IsList(et) || !Serializable(et))) return false;
				// A null array or list stays null in the clone. Unity's serializer gives the clone
				// an empty one instead.
				if (v == null) { result = null; return true; }
				var src = (IList)v;
				result = NewList(type, et, src.Count, i => {
					object e;
					return TryCopy(src[i], et, engine, map, depth + 1, out e) ? e : null;
				});
				return true;
			}
			// Fields of engine types are handed over as the same reference, so source and clone
			// share one instance (one AnimationCurve, say). Unity gives the clone its own copy of
			// such a value.
			if (engine || type.Assembly == engineAssembly) return true;
			if (!CustomSerializable(type)) return false;
			// A null field of a [Serializable] game class stays null here. Unity's serializer
			// fills such a field in the clone with a new instance.
			if (v == null || depth > 7) { result = null; return true; }
			object copy = New(type);
			foreach (var f in Fields(type)) {
				object fv;
				if (TryCopy(f.GetValue(v), f.FieldType, false, map, depth + 1, out fv)) f.SetValue(copy, fv);
			}
			result = copy;
			return true;
		}

		// A [Serializable] class or struct of the game (not a system collection, generic, abstract or delegate type).
		internal static bool CustomSerializable(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly && t.Assembly != engineAssembly;
		}

		static bool Serializable(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string)
				|| t.Assembly == engineAssembly || CustomSerializable(t);
		}

		// Runs the field initializers when there is a parameterless constructor, like Unity's deserializer.
		internal static object New(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
