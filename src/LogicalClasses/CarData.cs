/*
 * Represents a car with an ID, a name, a level and five integer stats, and keeps every instance
 * ever constructed in one static list. Cars can be built from values or from a dictionary, created
 * in bulk from a JSON array, and written back as a JSON array whose keys match the ones the
 * dictionary constructor reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Twitchy.ObjHandler;
using MiniJSON;

namespace LogicalClasses
{
	public class CarData
	{
		protected string id;
		protected string name;
		protected int level;
		protected int speed;
		protected int acceleration;
		protected int weight;
		protected int handling;
		protected int traction;
		protected Vector2 sprialPos;
		protected Vector3 freePos;
		protected int[] squarePos = new int[2];
		
		public CarData(string _id, int _level, int _speed, int _acceleration, int _weight, int _handling, int _traction, string _name)
		{
			Constructor(_id, _level, _speed, _acceleration, _weight, _handling, _traction, _name);
		}
		
		/// <summary>
		/// Requires the keys id, level, speed, acceleration, weight, handling, traction and name; a
		/// missing key throws KeyNotFoundException.
		/// </summary>
		public CarData(Dictionary<string, System.Object> _paramDictionary)
		{
			Constructor(Convert.ToString(_paramDictionary["id"]),
			            Convert.ToInt32(_paramDictionary["level"]),
			            Convert.ToInt32(_paramDictionary["speed"]),
			            Convert.ToInt32(_paramDictionary["acceleration"]),
			            Convert.ToInt32(_paramDictionary["weight"]),
			            Convert.ToInt32(_paramDictionary["handling"]),
			            Convert.ToInt32(_paramDictionary["traction"]),
			            Convert.ToString(_paramDictionary["name"]));
		}
		
		// ==============
		// == Properties
		// ==============
		protected static List<CarData> cars = new List<CarData>();
		
		public string ID
		{
			get{return id;}
		}
		
		public string Name
		{
			get{return name;}
			// Name is the only field with a setter; a renamed car is serialized under its new
			// name.
			set{name = value;}
		}
		
		public int Level
		{
			get{return level;}
		}
		
		public int Speed
		{
			get{return speed;}
		}
		
		public int Acceleration
		{
			get{return acceleration;}
		}
		
		public int Weight
		{
			get{return weight;}
		}
		
		public int Handling
		{
			get{return handling;}
		}
		
		public int Traction
		{
			get{return traction;}
		}
		
		/// <summary>
		/// Shared across the program and never cleared here; it grows with each construction,
		/// including copies made only to be rebuilt elsewhere.
		/// </summary>
		public static List<CarData> Cars
		{
			get{return cars;}
		}
		
		
		// =========================
		// == Public Method
		// =========================
		public void Constructor(string _id, int _level, int _speed, int _acceleration, int _weight, int _handling, int _traction, string _name)
		{
			this.id = _id;
			this.level = _level;
			this.speed = _speed;
			this.acceleration = _acceleration;
			this.weight = _weight;
			this.handling = _handling;
			this.traction = _traction;
			this.name = _name;
			
			// Each constructed car is appended with no duplicate check, so two cars with the same
			// ID can both sit in Cars.
			CarData.Cars.Add(this);
		}
		
		public static List<CarData> AcceptGenerateCars(string _carsDataJsonString)
		{
			// The input must be a JSON array of objects; another top-level type makes this cast
			// throw InvalidCastException. The returned list is the shared static one and holds
			// earlier cars too: with three cars in Cars, feeding back the output of
			// AcceptSerializeCars leaves six.
			List<object> theCars = (List<object>) Json.Deserialize(_carsDataJsonString);
			foreach(object car in theCars)
			{
				// The new car is kept only through the static list its constructor appends to.
				new CarData((Dictionary<string, System.Object>) car);
			}
			return CarData.Cars;
		}
		
		public static string AcceptSerializeCars()
		{
			// Writes every car in the static list, in list order, including any duplicates.
			List<object> carList = new List<object>();
			foreach(CarData car in cars)
			{
				Dictionary<string, System.Object> carDict = new Dictionary<string, System.Object>();
				carDict["id"] = car.id;
				carDict["level"] = car.level;
				carDict["speed"] = car.speed;
				carDict["acceleration"] = car.acceleration;
				carDict["weight"] = car.weight;
				carDict["handling"] = car.handling;
				carDict["traction"] = car.traction;
				carDict["name"] = car.name;
				carList.Add(carDict);
			}
			return Json.Serialize(carList);
		}
	}
}
