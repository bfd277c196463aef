/*
 * Maps names to lazily built factory objects that have an Init/Release lifecycle. Each name holds
 * a FactoryData with a Resources prefab path, a creator, or a ready factory. Reading its factory
 * builds one from the creator first, then from the prefab, and calls Init. The singleton fills its
 * table from XML configs, where Node elements register paths and Include elements pull in more
 * configs. Changing a registered source releases the current factory, so the next Get rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class FactoryManager
{
	public interface Factory
	{
		void Init();
		void Release();
	}

	public interface FactoryCreator
	{
		Factory Create();
	}

	/// <summary>
	/// Each setter releases the current factory only when the value changes. The other source
	/// fields are left as they are, so a creator and a path can coexist.
	/// </summary>
	class FactoryData
	{
		string resPath_;
		FactoryCreator creator_;
		Factory factory_;

		public FactoryData(string resPath) {
			this.resPath = resPath;
		}

		public FactoryData(FactoryCreator creator) {
			this.creator = creator;
		}

		public FactoryData(Factory factory) {
			this.factory = factory;
		}

		public string resPath {
			get { return resPath_; }
			set {
				if (resPath_ != value) {
					Release();
					resPath_ = value;
				}
			}
		}
		public FactoryCreator creator {
			get { return creator_; }
			set {
				if (creator_ != value) {
					Release();
					creator_ = value;
				}
			}
		}
		public Factory factory {
			get {
				if (factory_ != null)
					return factory_;
				// A creator takes priority over resPath. If both yield null, null is returned,
				// nothing is cached, and the next read tries again.
				if (factory_ == null && creator != null)
					factory_ = creator.Create();
				if (factory_ == null && resPath != null)
					factory_ = Load(resPath);
				// Init runs once per build, because the built factory is cached in factory_ and
				// returned directly afterwards.
				if (factory_ != null)
					factory_.Init();
				return factory_;
			}
			// Assigning the same instance does nothing. A different one releases the old factory
			// first and then initializes the new one immediately, unlike the lazy getter.
			set {
				if (factory_ != value) {
					if (factory_ != null)
						factory_.Release();
					factory_ = value;
					if (factory_ != null)
						factory_.Init();
				}
			}
		}

		public void Release() {
			factory = null;
		}

		/// <summary>
		/// Returns the prefab asset's first MonoBehaviour cast to Factory, without instantiating
		/// anything. It yields null when that script does not implement Factory or the prefab has
		/// no scripts. A missing prefab throws.
		/// </summary>
		Factory Load(string resPath) {
			var prefab = Resources.Load(resPath, typeof(GameObject)) as GameObject;
			if (prefab == null)
				throw new System.InvalidOperationException("Can not load " + resPath + "!");
			var scripts = prefab.GetComponents<MonoBehaviour>();
			if (scripts.Length > 0) {
				return scripts[0] as Factory;
			}
			return null;
		}
	}

	static FactoryManager instance;
	Dictionary<string, FactoryData> dict = new Dictionary<string, FactoryData>();

	public FactoryManager() {}

	public static FactoryManager Instance { get {
		if (instance == null) {
			instance = new FactoryManager();
			instance.LoadDefaultConfigs();
		}
		return instance;
	} }

	/// <summary>
	/// Only FileNotFoundException is swallowed. If the Resources config is missing, the file config
	/// is not read either, and XML errors still propagate as InvalidOperationException.
	/// </summary>
	void LoadDefaultConfigs() {
		try {
			// 配置文件默认为 Resources 里的 factorys。
			LoadConfigFromResource("factorys");
			LoadConfigFromFile(Utility.appPath + "/factorys.xml");
		}
		catch (FileNotFoundException) {}
	}

	// 静态接口。

	public static Factory Get(string name) {
		return Instance.DoGet(name);
	}

	public static Factory Get(Type t) {
		return Get(t.Name);
	}

	/// <summary>
	/// Uses the type's simple name, so same-named types in different namespaces share one entry.
	/// </summary>
	public static T Get<T>() where T : class {
		return Get(typeof(T).Name) as T;
	}

	public static T Get<T>(string name) where T : class {
		return Get(name) as T;
	}

	// 内部实现。

	Factory DoGet(string name) {
		FactoryData data;
		// 默认加载对应名称的 Prefabs.
		if (!dict.TryGetValue(name, out data)) {
			data = new FactoryData(name);
			dict.Add(name, data);
		}
		return data.factory;
	}

	/// <summary>
	/// Whitespace and comments are skipped. Every start element inside the Factorys subtree is
	/// dispatched by name, nested ones included, and unrecognized names are ignored.
	/// </summary>
	public void LoadConfigFromString(string str) {
		var settings = new XmlReaderSettings();
		settings.IgnoreWhitespace = true;
		settings.IgnoreComments = true;
		using (var rootReader = XmlReader.Create(new StringReader(str), settings)) {
			// Only the first Factorys element is read. If there is none, nothing is registered.
			if (!rootReader.ReadToFollowing("Factorys")) return;

			using (var reader = rootReader.ReadSubtree()) {
				while (reader.Read()) {
					if (reader.IsStartElement())
						ProcessElement(reader.Name, reader);
				}
			}
		}
	}

	/// <summary>
	/// A missing asset throws FileNotFoundException, and XML parse errors are rethrown as
	/// InvalidOperationException naming the path.
	/// </summary>
	public void LoadConfigFromResource(string resPath) {
		var asset = Resources.Load(resPath, typeof(TextAsset)) as TextAsset;
		if (asset == null) {
			throw NewConfigNotFoundException(resPath);
		}
		try {
			LoadConfigFromResource(asset);
		}
		catch (XmlException e) {
			throw NewConfigException("Can not load resource {0} : {1}!", resPath, e.Message);
		}
	}

	public void LoadConfigFromResource(TextAsset asset) {
		LoadConfigFromString(asset.text);
	}

	public void LoadConfigFromFile(string path) {
		if (!File.Exists(path)) {
			throw NewConfigNotFoundException(path);
		}
		try {
			using (var reader = new StreamReader(path)) {
				LoadConfigFromString(reader.ReadToEnd());
			}
		}
		catch (XmlException e) {
			throw NewConfigException("Can not load file {0} : {1}!", path, e.Message);
		}
	}

	static FileNotFoundException NewConfigNotFoundException(string path) {
		return new FileNotFoundException(path);
	}

	static InvalidOperationException NewConfigException(string fmt, params object[] args) {
		return new InvalidOperationException(string.Format(fmt, args));
	}

	void ProcessElement(string name, XmlReader reader) {
		switch (name) {
		case "Include":
			DoProcessInclude(reader);
			break;
		case "Node":
			DoProcessNode(reader);
			break;
		}
	}

	/// <summary>
	/// type defaults to Resource. File paths are joined to the app folder, and other types are
	/// ignored. Included entries go into the same table, so a later Node with the same name
	/// overrides an earlier one.
	/// </summary>
	void DoProcessInclude(XmlReader reader) {
		string type = reader.GetAttribute("type");
		if (type == null) type = "Resource";
		string path = reader.GetAttribute("path");
		switch (type) {
		case "Resource":
			LoadConfigFromResource(path);
			break;
		case "File":
			LoadConfigFromFile(Path.Combine(Utility.appPath, path));
			break;
		}
	}

	void DoProcessNode(XmlReader reader) {
		string name = reader.GetAttribute("name");
		string path = reader.GetAttribute("path");
		RegisterFactory(name, path);
	}

	/// <summary>
	/// An existing entry is updated in place; its live factory is released only if the path
	/// differs.
	/// </summary>
	public void RegisterFactory(string name, string resPath) {
		FactoryData data;
		if (dict.TryGetValue(name, out data)) {
			data.resPath = resPath;
		}
		else {
			dict.Add(name, new FactoryData(resPath));
		}
	}

	/// <summary>
	/// The previous resPath is kept, but the creator is tried first on the next build.
	/// </summary>
	public void RegisterFactory(string name, FactoryCreator creator) {
		FactoryData data;
		if (dict.TryGetValue(name, out data)) {
			data.creator = creator;
		}
		else {
			dict.Add(name, new FactoryData(creator));
		}
	}

	// Replace factory and initialize it immediately.
	public void RegisterFactory(string name, Factory factory) {
		FactoryData data;
		if (dict.TryGetValue(name, out data)) {
			data.factory = factory;
		}
		else {
			dict.Add(name, new FactoryData(factory));
		}
	}

	// 调用时间。游戏应用结束时。
	public void Release() {
		// Releases every factory, empties the table and clears the singleton, so the next Instance
		// access reloads the configs.
		foreach(var fac in dict.Values) {
			fac.Release();
		}
		dict.Clear();
		instance = null;
	}
}
