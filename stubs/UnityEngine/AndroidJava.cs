// Stand-in for Unity's Android bridge (engine, not rebuilt): Java classes are the C# types of the same full name, called by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	// "a.b.C" is the C# type a.b.C (a nested "a.b.C$D" is a.b.C+D) in any loaded assembly or one they
	// reference. Methods, fields and properties are found by name, public or not; AndroidJavaObject
	// arguments are unwrapped to the object they hold, numbers are converted to the parameter type,
	// and results asked for as AndroidJavaObject are wrapped.
	public class AndroidJavaObject : IDisposable
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();

		readonly Type type;
		object target;
		bool disposed;

		public AndroidJavaObject(string className, params object[] args)
		{
			type = FindClass(className);
			object[] conv;
			var ctor = (ConstructorInfo)Pick(type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), args, out conv);
			if (ctor == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " for " + Describe(args));
			target = Run(ctor, null, conv);
		}

		internal AndroidJavaObject(Type type, object target)
		{
			this.type = type;
			this.target = target;
		}

		public void Dispose() { disposed = true; target = null; }

		public void Call(string methodName, params object[] args) { CallMethod(false, methodName, args); }
		/// <summary>
		/// The method is picked by name and arguments only, with ReturnType ignored, and the result
		/// is converted to whatever type is asked for. Unity instead puts the return type into the
		/// JNI signature, and it throws for return types other than primitives, string, arrays and
		/// AndroidJavaObject.
		/// </summary>
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return To<ReturnType>(CallMethod(false, methodName, args)); }
		public void CallStatic(string methodName, params object[] args) { CallMethod(true, methodName, args); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return To<ReturnType>(CallMethod(true, methodName, args)); }

		public FieldType Get<FieldType>(string fieldName) { return To<FieldType>(GetMember(false, fieldName)); }
		public FieldType GetStatic<FieldType>(string fieldName) { return To<FieldType>(GetMember(true, fieldName)); }
		public void Set<FieldType>(string fieldName, FieldType val) { SetMember(false, fieldName, val); }
		public void SetStatic<FieldType>(string fieldName, FieldType val) { SetMember(true, fieldName, val); }

		object Receiver(bool isStatic, string member)
		{
			if (disposed) throw new AndroidJavaException("java.lang.IllegalStateException: " + type.FullName + " was disposed");
			if (!isStatic && target == null) throw new AndroidJavaException("java.lang.NullPointerException: " + member + " needs an instance of " + type.FullName);
			return isStatic ? null : target;
		}

		object CallMethod(bool isStatic, string name, object[] args)
		{
			object self = Receiver(isStatic, name);
			object[] conv;
			var m = Pick(Methods(type, name, isStatic), args, out conv);
			if (m == null)
				throw new AndroidJavaException("java.lang.NoSuchMethodError: no " + (isStatic ? "static " : "") + "method " + type.FullName + "." + name + " for " + Describe(args));
			return Run(m, self, conv);
		}

		object GetMember(bool isStatic, string name)
		{
			object self = Receiver(isStatic, name);
			MemberInfo m = FindMember(name, isStatic);
			var f = m as FieldInfo;
			return f != null ? f.GetValue(self) : ((PropertyInfo)m).GetValue(self);
		}

		void SetMember(bool isStatic, string name, object value)
		{
			object self = Receiver(isStatic, name);
			MemberInfo m = FindMember(name, isStatic);
			var f = m as FieldInfo;
			Type t = f != null ? f.FieldType : ((PropertyInfo)m).PropertyType;
			object v;
			if (!Convert(value, t, true, out v)) throw new AndroidJavaException("java.lang.IllegalArgumentException: cannot set " + name + " from " + Describe(new[] { value }));
			if (f != null) f.SetValue(self, v); else ((PropertyInfo)m).SetValue(self, v);
		}

		MemberInfo FindMember(string name, bool isStatic)
		{
			BindingFlags flags = Any | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			for (Type t = type; t != null; t = t.BaseType) {
				MemberInfo m = t.GetField(name, flags);
				if (m == null) {
					var p = t.GetProperty(name, flags);
					if (p != null && p.GetIndexParameters().Length == 0) m = p;
				}
				if (m != null) return m;
			}
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no " + (isStatic ? "static " : "") + "field " + type.FullName + "." + name);
		}

		internal static IEnumerable<MethodBase> Methods(Type type, string name, bool isStatic)
		{
			BindingFlags flags = Any | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			for (Type t = type; t != null; t = t.BaseType)
				foreach (var m in t.GetMethods(flags).OrderBy(m => m.MetadataToken))
					if (m.Name == name) yield return m;
		}

		// First candidate taking the arguments as they are, else the first one after number conversions.
		internal static MethodBase Pick(IEnumerable<MethodBase> candidates, object[] args, out object[] converted)
		{
			args = args ?? new object[0];
			var list = candidates.Where(m => m.GetParameters().Length == args.Length).ToList();
			// The second pass converts numbers, so an int argument can reach a long parameter.
			// Unity builds the JNI signature from the arguments' own types, so on a device such a
			// call finds no method and throws.
			for (int pass = 0; pass < 2; pass++) {
				foreach (var m in list) {
					var ps = m.GetParameters();
					var conv = new object[args.Length];
					bool ok = true;
					for (int i = 0; i < args.Length && ok; i++) ok = Convert(args[i], ps[i].ParameterType, pass == 1, out conv[i]);
					if (ok) { converted = conv; return m; }
				}
			}
			converted = null;
			return null;
		}

		static bool IsNumber(Type t)
		{
			return t.IsPrimitive && t != typeof(bool) && t != typeof(char) && t != typeof(IntPtr) && t != typeof(UIntPtr);
		}

		static bool Convert(object arg, Type to, bool numbers, out object result)
		{
			var wrapped = arg as AndroidJavaObject;
			result = wrapped != null ? wrapped.target : arg;
			if (result == null) return !to.IsValueType || Nullable.GetUnderlyingType(to) != null;
			if (to.IsInstanceOfType(result)) return true;
			if (numbers && IsNumber(to) && IsNumber(result.GetType())) {
				result = System.Convert.ChangeType(result, to);
				return true;
			}
			return false;
		}

		internal static T To<T>(object r)
		{
			if (r == null) return default(T);
			Type t = typeof(T);
			if (typeof(AndroidJavaObject).IsAssignableFrom(t)) {
				if (r is AndroidJavaObject) return (T)r;
				if (t != typeof(AndroidJavaObject)) throw new AndroidJavaException("cannot return " + r.GetType().FullName + " as " + t.Name);
				return (T)(object)new AndroidJavaObject(r.GetType(), r);
			}
			object v;
			if (Convert(r, t, true, out v)) return (T)v;
			throw new AndroidJavaException("java.lang.ClassCastException: " + r.GetType().FullName + " cannot be returned as " + t.Name);
		}

		internal static object Run(MethodBase m, object self, object[] args)
		{
			try {
				var ctor = m as ConstructorInfo;
				return ctor != null ? ctor.Invoke(args) : m.Invoke(self, args);
			}
			catch (TargetInvocationException e) {
				// The called code's own exception comes out here with its own type. On a device, a
				// Java exception reaches C# as an AndroidJavaException instead.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		static string Describe(object[] args)
		{
			if (args == null || args.Length == 0) return "()";
			return "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ")";
		}

		internal static Type FindClass(string className)
		{
			Type t;
			if (classes.TryGetValue(className, out t)) return t;
			string name = className.Replace('$', '+');
			var seen = new HashSet<string>();
			var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			foreach (var a in pending) seen.Add(a.GetName().Name);
			while (pending.Count > 0) {
				Assembly a = pending.Dequeue();
				t = a.GetType(name, false);
				if (t != null) {
					classes[className] = t;
					return t;
				}
				foreach (var r in a.GetReferencedAssemblies()) {
					if (!seen.Add(r.Name) || r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || r.Name == "netstandard" || r.Name == "mscorlib") continue;
					try { pending.Enqueue(Assembly.Load(r)); } catch (Exception) { }
				}
			}
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		internal static void ResetAll() { classes.Clear(); }
	}

	// A Java class handle: static calls and fields only.
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(FindClass(className), null) { }
	}

	// Java side calls Invoke(name, args); it runs this proxy's method of that name (private too).
	public class AndroidJavaProxy
	{
		readonly string javaInterface;

		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

		public virtual AndroidJavaObject Invoke(string methodName, object[] args)
		{
			object[] conv;
			var m = AndroidJavaObject.Pick(AndroidJavaObject.Methods(GetType(), methodName, false), args, out conv);
			if (m == null) throw new AndroidJavaException("No such proxy method: " + GetType().FullName + "." + methodName + " (" + javaInterface + ")");
			object r = AndroidJavaObject.Run(m, this, conv);
			return AndroidJavaObject.To<AndroidJavaObject>(r);
		}
	}
}
