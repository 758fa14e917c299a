/*
 * Reflection helpers for tests. They read and write instance or static fields by name, find
 * subclasses across loaded assemblies, build an enum type at run time, and convert enums to their
 * values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using IxvoDex.Commons;

namespace IxvoDex.Tests
{
public static class ReflectionUtils
{
    public static FieldType GetField<ObjectType, FieldType>(ObjectType anObject, string @field)
    {
        return GetField<ObjectType, FieldType>(anObject, field, true);
    }

    public static FieldType GetField<ObjectType, FieldType>(ObjectType anObject, string @field, bool isPrivate)
    {
        var flags = BindingFlags.Instance | (isPrivate ? BindingFlags.NonPublic : BindingFlags.Public);
        // The lookup uses the type argument, not the object's runtime type, and Type.GetField does
        // not return private fields declared on a base class. A name that is not found leaves
        // fieldInfo null, so GetValue throws NullReferenceException.
        var fieldInfo = typeof (ObjectType).GetField(@field, flags);

        return (FieldType) fieldInfo.GetValue(anObject);
    }

    public static void ModifyField<ObjectType>(ObjectType anObject, string @field, object value)
    {
        ModifyField(anObject, field, value, true);
    }

    public static void ModifyField<ObjectType>(ObjectType anObject, string @field, object value, bool isPrivate)
    {
        var flags = BindingFlags.Instance | (isPrivate ? BindingFlags.NonPublic : BindingFlags.Public);
        var fieldInfo = typeof(ObjectType).GetField(field, flags);

        fieldInfo.SetValue(anObject, value);
    }

    public static void ModifyStaticField(Type classType, string @field, object value)
    {
        ModifyStaticField(classType, field, value, true);
    }

    public static void ModifyStaticField(Type classType, string @field, object value, bool isPrivate)
    {
        var flags = BindingFlags.Static | (isPrivate ? BindingFlags.NonPublic : BindingFlags.Public);
        var fieldInfo = classType.GetField(field, flags);

        fieldInfo.SetValue(null, value);
    }

    public static Dictionary<string, Type> GetAllClasesOf(Type searchType)
    {
        var res = new Dictionary<string, Type>();

        foreach (var aAssembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            foreach (var aType in aAssembly.GetTypes())
            {
                if (aType.IsSubclassOf(searchType))
                {
                    // Keys are simple type names, so two matching types with the same name in
                    // different namespaces make Dictionary.Add throw. IsSubclassOf excludes
                    // searchType itself.
                    res.Add(aType.Name, aType);
                }
            }
        }
        return res;
    }

    public static Type CreateEnum(String enumName, IEnumerable<String> elements)
    {
        var runningAssembly = AppDomain.CurrentDomain.GetAssemblies().First(anAssembly => {return anAssembly.FullName == "ValnelioAssembly";});
        var assemblyName = runningAssembly != null ? runningAssembly.GetName() : new AssemblyName("ValnelioAssembly");

        AssemblyBuilder dynamicAssembly = AssemblyBuilder.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);

        ModuleBuilder dynamicModule = dynamicAssembly.DefineDynamicModule(assemblyName.Name);
        EnumBuilder enumBuilder = dynamicModule.DefineEnum(enumName, TypeAttributes.Public, typeof(int));

        int count = 1;
        // Values start at 1 in enumeration order: elements A, B, C give A = 1, B = 2, C = 3.
        foreach(var element in elements) enumBuilder.DefineLiteral(element, count++);
        var result = enumBuilder.CreateType();

        return result;
    }

    public static T GetEnumValue<T>(this System.Enum enumObject)
    {
        // ChangeType returns the underlying integral value boxed, and unboxing to T needs that
        // exact type. So an int-backed enum works with GetEnumValue<int> but not with
        // GetEnumValue<long>.
        return (T)System.Convert.ChangeType(enumObject, enumObject.GetTypeCode());
    }

    public static Enum GetEnumValue(Type enumType, string value)
    {
        try
        {
            return (Enum)Enum.Parse(enumType, value);
        }
        catch
        {
            return null;
        }
    }

    public static string GetNameOfClass<T>()
    {
        return typeof (T).Name.Split('.').Last();
    }

}
}
