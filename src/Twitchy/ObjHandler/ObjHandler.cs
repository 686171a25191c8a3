/*
 * Converts object state to and from string-keyed dictionaries by reflection over public and
 * non-public instance fields. GenerateObjDictionary maps one object's field names to values.
 * GenerateObjsDictionary flattens a list into one dictionary keyed by type name, index and field
 * name, plus an instanceNum entry. GenerateObjDictionaryList splits such a dictionary back into
 * one dictionary per instance when given the same type. ReadObjDictionary writes matching values
 * back into an object, but only into string-typed fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Twitchy.ObjHandler
{
	public class ObjHandler 
	{
		public ObjHandler()
		{
		}

		static public Dictionary<String, System.Object> GenerateObjDictionary(System.Object _instance)
		{
			Dictionary<String, System.Object> ret = new Dictionary<string, object>();

			// Private fields declared in base classes are not returned with these binding flags.
			System.Reflection.FieldInfo[] fields = _instance.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance); // all the instance fields

			foreach(var field in fields)
			{
				ret[field.Name] = field.GetValue(_instance);
			}

			return ret;
		}

		//When you use this, _instances' type must be the same.
		static public Dictionary<String, System.Object> GenerateObjsDictionary(List<System.Object> _instances)
		{
			Dictionary<String, System.Object> ret = new Dictionary<string, object>();

			int instanceNum = _instances.Count;

			// Stored under its own key so GenerateObjDictionaryList knows how many indices to read
			// back; an empty list throws at _instances[0] below.
			ret["instanceNum"] = instanceNum;

			System.Reflection.FieldInfo[] fields = _instances[0].GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance); // all the instance fields

			for(int i = 0; i < instanceNum; i++)
			{
				foreach(var field in fields)
				{
					// The field list comes from the first instance, while the key uses each
					// instance's runtime type name: a Foo at index 2 with field bar gives
					// "Foo2_bar".
					ret[_instances[i].GetType().Name + i + "_" + field.Name] = field.GetValue(_instances[i]);
				}
			}

			return ret;
		}

		static public List<Dictionary<String, System.Object>> GenerateObjDictionaryList(Type objectClass, Dictionary<String, System.Object> _objsDictionary)
		{
			List<Dictionary<String, System.Object>> ret = new List<Dictionary<string, object>>();

			int instanceNum = Convert.ToInt32(_objsDictionary["instanceNum"]);

			System.Reflection.FieldInfo[] fields = objectClass.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance); // all the instance fields

			for(int i = 0; i < instanceNum; i++)
			{
				ret.Add(new Dictionary<String, System.Object>());

				foreach(var field in fields)
				{
					// Rebuilds keys exactly as GenerateObjsDictionary wrote them, so
					// objectClass.Name must match the stored instances' type name; a missing key
					// throws KeyNotFoundException.
					ret[i][field.Name] = _objsDictionary[objectClass.Name + i + "_" + field.Name];
				}
			}

			return ret;
		}

		//	[WARNING]	Dictionary value should be unboxed.
		static public void ReadObjDictionary(System.Object instance, Dictionary<String, System.Object> objDict, bool isKeyUpperCased = false)
		{
			System.Reflection.FieldInfo[] fields = instance.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance); // all the instance fields

			foreach(var field in fields)
			{
				String fieldName = field.Name;

				// With upper-cased keys, a field named name is looked up as NAME.
				if(isKeyUpperCased == true)
				{
					fieldName = fieldName.ToString().ToUpper();
				}

				// Non-string fields and fields whose key is absent keep their current values.
				if(objDict.ContainsKey(fieldName) && field.FieldType == typeof(String))
				{
					field.SetValue(instance, Convert.ToString(objDict[fieldName]));
				}
			}
		}

		static public System.Object CastToSystemObject(System.Object _instance)
		{
			return _instance;
		}

		static public GameObject RetrieveGameObject(MonoBehaviour _mono)
		{
			return _mono.gameObject;
		}
	}
}
