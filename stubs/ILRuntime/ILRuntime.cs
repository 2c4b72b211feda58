// Stand-in for ILRuntime (hot-fix assemblies run by an IL interpreter): the assembly is read with Mono.Cecil and its classes run for real through reflection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Mono.Cecil;
using Mono.Cecil.Cil;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.CLR.Utils;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.CLR.Utils
{
    public static class Extensions
    {
        public const BindingFlags AllDeclared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A method declared on the type itself, by name and parameter count.</summary>
        public static MethodInfo FindDeclaredMethod(this Type type, string name, int paramCount)
        {
            return type.GetMethods(AllDeclared).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount);
        }
    }
}

namespace ILRuntime.CLR.Method
{
    public interface IMethod
    {
        string Name { get; }
        int ParameterCount { get; }
        MethodInfo ReflectionMethodInfo { get; }
    }

    /// <summary>A method of a hot-fix class.</summary>
    public class ILMethod : IMethod
    {
        public MethodInfo ReflectionMethodInfo { get; private set; }
        public string Name { get { return ReflectionMethodInfo.Name; } }
        public int ParameterCount { get { return ReflectionMethodInfo.GetParameters().Length; } }
        internal ILMethod(MethodInfo method) { ReflectionMethodInfo = method; }
    }

    /// <summary>A method of a type of the host program.</summary>
    public class CLRMethod : IMethod
    {
        public MethodInfo ReflectionMethodInfo { get; private set; }
        public string Name { get { return ReflectionMethodInfo.Name; } }
        public int ParameterCount { get { return ReflectionMethodInfo.GetParameters().Length; } }
        internal CLRMethod(MethodInfo method) { ReflectionMethodInfo = method; }
    }
}

namespace ILRuntime.CLR.TypeSystem
{
    public interface IType
    {
        string FullName { get; }
        Type ReflectionType { get; }
        IMethod GetMethod(string name, int paramCount);
        IMethod GetVirtualMethod(IMethod method);
    }

    /// <summary>A class of the hot-fix assembly.</summary>
    public class ILType : IType
    {
        public TypeDefinition TypeDefinition { get; private set; }
        public Type ReflectionType { get; private set; }
        public string FullName { get { return TypeDefinition.FullName; } }

        internal ILType(TypeDefinition definition, Type type) { TypeDefinition = definition; ReflectionType = type; }

        /// <summary>Looks through the hot-fix classes only (this one and its hot-fix bases), not the host's base classes.</summary>
        public IMethod GetMethod(string name, int paramCount)
        {
            for (Type t = ReflectionType; t != null && t.Assembly == ReflectionType.Assembly; t = t.BaseType)
            {
                MethodInfo m = t.FindDeclaredMethod(name, paramCount);
                if (m != null) return new ILMethod(m);
            }
            return null;
        }

        /// <summary>The hot-fix override of a method, or the method itself when the script does not override it.</summary>
        public IMethod GetVirtualMethod(IMethod method)
        {
            return GetMethod(method.Name, method.ParameterCount) ?? method;
        }
    }

    /// <summary>A type of the host program.</summary>
    public class CLRType : IType
    {
        public Type ReflectionType { get; private set; }
        public string FullName { get { return ReflectionType.FullName; } }

        internal CLRType(Type type) { ReflectionType = type; }

        public IMethod GetMethod(string name, int paramCount)
        {
            for (Type t = ReflectionType; t != null; t = t.BaseType)
            {
                MethodInfo m = t.FindDeclaredMethod(name, paramCount);
                if (m != null) return new CLRMethod(m);
            }
            return null;
        }

        public IMethod GetVirtualMethod(IMethod method) { return method; }
    }
}

namespace ILRuntime.Runtime.Intepreter
{
    /// <summary>An object of a hot-fix class: the real object, and the host-side object standing for it (its adaptor).</summary>
    public class ILTypeInstance
    {
        public ILType Type { get; private set; }
        public object Instance { get; private set; }
        public object CLRInstance { get; internal set; }
        /// <summary>The host base class shared by the object and its adaptor.</summary>
        internal Type SharedBase;

        internal ILTypeInstance(ILType type, object instance) { Type = type; Instance = instance; CLRInstance = instance; }

        public override string ToString() { return Instance.ToString(); }
    }
}

namespace ILRuntime.Runtime.Stack
{
    /// <summary>
    /// The state of the host base class lives in the adaptor, as the game's code sees it. Around a script call it is
    /// copied into the real object and back, so the script and the game see the same fields.
    /// </summary>
    public static class BaseFields
    {
        public static void Copy(object from, object to, Type shared)
        {
            for (Type t = shared; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(to, f.GetValue(from));
        }
    }
}

namespace ILRuntime.Reflection
{
    public static class HotFixLoader
    {
        /// <summary>Reads the assembly with Mono.Cecil (which rejects a bad image) and loads it for reflection.</summary>
        public static Dictionary<string, IType> Load(Stream stream, Stream symbol, ISymbolReaderProvider symbolReader)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            var parameters = new ReaderParameters();
            if (symbol != null && symbolReader != null)
            {
                parameters.ReadSymbols = true;
                parameters.SymbolStream = symbol;
                parameters.SymbolReaderProvider = symbolReader;
            }
            ModuleDefinition module = ModuleDefinition.ReadModule(new MemoryStream(bytes.ToArray()), parameters);
            Assembly assembly = Assembly.Load(bytes.ToArray());
            var types = new Dictionary<string, IType>();
            foreach (TypeDefinition definition in module.GetTypes())
            {
                Type type = assembly.GetType(definition.FullName.Replace('/', '+'));
                if (type != null && !definition.Name.StartsWith("<")) types[definition.FullName] = new ILType(definition, type);
            }
            return types;
        }
    }
}

namespace ILRuntime.Runtime.Enviorment
{
    public interface CrossBindingAdaptorType
    {
        ILTypeInstance ILInstance { get; }
    }

    /// <summary>Lets a hot-fix class derive from a host class: the host sees an adaptor object that forwards to it.</summary>
    public abstract class CrossBindingAdaptor
    {
        public abstract Type BaseCLRType { get; }
        public abstract Type AdaptorType { get; }
        public abstract object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance);
    }

    public class AppDomain
    {
        /// <summary>The hot-fix classes by full name.</summary>
        public Dictionary<string, IType> mapType = new Dictionary<string, IType>();
        public IType ObjectType { get; } = new CLRType(typeof(object));

        readonly Dictionary<Type, CrossBindingAdaptor> adaptors = new Dictionary<Type, CrossBindingAdaptor>();
        int depth;

        public void LoadAssembly(Stream stream, Stream symbol, ISymbolReaderProvider symbolReader)
        {
            foreach (KeyValuePair<string, IType> t in ILRuntime.Reflection.HotFixLoader.Load(stream, symbol, symbolReader)) mapType[t.Key] = t.Value;
        }

        public void RegisterCrossBindingAdaptor(CrossBindingAdaptor adaptor) { adaptors[adaptor.BaseCLRType] = adaptor; }

        /// <summary>Makes an object of a hot-fix class; one deriving from a host class comes back as its adaptor.</summary>
        public T Instantiate<T>(string type, object[] args = null)
        {
            IType t;
            if (!mapType.TryGetValue(type, out t)) return default(T);
            var il = (ILType)t;
            var instance = new ILTypeInstance(il, Activator.CreateInstance(il.ReflectionType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null));
            for (Type b = il.ReflectionType.BaseType; b != null; b = b.BaseType)
            {
                CrossBindingAdaptor adaptor;
                if (!adaptors.TryGetValue(b, out adaptor)) continue;
                instance.SharedBase = b;
                instance.CLRInstance = adaptor.CreateCLRInstance(this, instance);
                ILRuntime.Runtime.Stack.BaseFields.Copy(instance.Instance, instance.CLRInstance, b);
                break;
            }
            if (typeof(T) == typeof(ILTypeInstance)) return (T)(object)instance;
            return (T)instance.CLRInstance;
        }

        public object Invoke(IMethod m, object instance, params object[] p)
        {
            var il = instance as ILTypeInstance;
            object target = il != null ? il.Instance : instance;
            bool sync = il != null && il.SharedBase != null && depth == 0;
            if (sync) ILRuntime.Runtime.Stack.BaseFields.Copy(il.CLRInstance, target, il.SharedBase);
            depth++;
            try { return m.ReflectionMethodInfo.Invoke(m.ReflectionMethodInfo.IsStatic ? null : target, p); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            finally
            {
                depth--;
                if (sync) ILRuntime.Runtime.Stack.BaseFields.Copy(target, il.CLRInstance, il.SharedBase);
            }
        }
    }
}
