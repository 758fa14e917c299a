/*
 * Identity-based equality for persisted objects, and a serialization binder that resolves stored
 * type names against the running assembly.
 */
using System;
using UnityEngine;
using Net;

namespace Memory
{
    /// <summary>
    /// Clase base de los objetos persistentes.
    /// </summary>
    public abstract class PersistentObject {
        
        protected PersistentObject() {
        }

		/// <summary>
		/// Equality and hashing use only this value, so two objects, even of different subclasses,
		/// are equal when their Ids match, and two objects with null Ids are equal too. Changing Id
		/// while the object sits in a hash set or dictionary loses it.
		/// </summary>
		public string Id { get;  set; }


		public static string BuildId() {
			return Commons.RandomUtils.Instance.FastString(10);
		}
		
		public override bool Equals(System.Object obj) {
			if (ReferenceEquals(this, obj))
				return true;
			if (obj == null)
				return false;
			PersistentObject otherPersistentObject = obj as PersistentObject;
			if (otherPersistentObject == null)
				return false;
			if (!(Id != null ? Id.Equals (otherPersistentObject.Id) : otherPersistentObject.Id == null))
				return false;
			return true;
		}

		public bool Equals(PersistentObject other) {
			// Object.Equals checks reference and null and then calls the override above, so this
			// returns the same result.
			if (System.Object.Equals(this, other))
				return true;
			if (other == null)
				return false;
			if (!(Id != null ? Id.Equals (other.Id) : other.Id == null))
				return false;
			return true;
		}

		public override int GetHashCode() {
			return Id == null ? 0 : Id.GetHashCode ();
		}
	}

    public sealed class VersionDeserializationBinder : System.Runtime.Serialization.SerializationBinder {
        public override Type BindToType(string assemblyName, string typeName) {
            if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName)) {
                // The stored assembly name is replaced by the executing assembly's full name, so
                // data written under another build version resolves to the current types; a null
                // return leaves binding to the formatter's default.
                assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;
                Type typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
				return typeToDeserialize;
            }
            return null;
        }
    }
}
