/*
 * Stores a highlight's type and, while spinSpeed is positive, turns the object about Y at that
 * many degrees per second.
 */
using System;
using UnityEngine;

	[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
	public class HexIndicator : MonoBehaviour {
		
		public IndicatorType type;
		public float spinSpeed;
		public enum IndicatorType {Target, CanMove, CanExtraMove, CanAttack, CanTrigger, None}
		
		public IndicatorType Type{
			get{return type;}
			set{type = value;}
		}
		
		public float SpinSpeed{
			// Scales the input by 60, so 2 gives 120 degrees per second.
			set{spinSpeed = value*60;}
		}
	
		void Update(){
			if (spinSpeed > 0)
				transform.Rotate(0,spinSpeed*Time.deltaTime,0);
		}
	}
