/*
 * Drives a row of bar sprites that fill up to a value. Awake collects one UISprite per child of
 * Bars, in name order, and paints them once. Update then eases a float toward WantedValue each
 * frame and repaints after every step. Bars whose index is at or below the current value get a
 * color blended from start to end along the row, and the rest turn black.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SkillBar : MonoBehaviour {
	
	// Links
	public GameObject Bars;
	
	// Value
	public int WantedValue=0;
	
	// Color settings
	public Color BarsStartColor;
	public Color BarsEndColor;
	
	// Private
	List<UISprite> _bars;
	float _currentValue = 0;

	
	void Awake(){
		
		// Sorting childrens
        List<GameObject> transformList = new List<GameObject>();
        Transform Barstransform = Bars.transform;
        for(int i=0;i<Barstransform.GetChildCount();i++)
            transformList.Add(Barstransform.GetChild(i).gameObject);

        // Orders children by name with a culture-aware string compare, so bar index follows names
        // rather than hierarchy order.
        transformList.Sort(delegate(GameObject obj1, GameObject obj2) { return obj1.name.CompareTo(obj2.name); });

		// Fecthing bars
		_bars = new List<UISprite>();
        foreach(GameObject obj in transformList)
            _bars.Add(obj.GetComponentInChildren<UISprite>());
			
		UpdateValue();
		
	}
		
	void Update () {
		if(WantedValue != _currentValue){
			// Frame-rate independent easing: 0.01^deltaTime is the fraction of the gap left, so
			// each second closes 99% of it; deltaTime 0.5 leaves 0.1 of the gap.
			_currentValue += (WantedValue-_currentValue)*(1-Mathf.Pow(0.01f,Time.deltaTime));
			UpdateValue();
		}
	}		
	
	void UpdateValue(){
		for(int i=0;i<_bars.Count;i++){
			if(i<=_currentValue){
				// With 5 bars, bar 2 gets ratio 2/4 = 0.5, an even mix of start and end colors.
				float ratio = ((float)i)/((float)(_bars.Count-1));
				_bars[i].color = new Color(BarsEndColor.r*ratio+BarsStartColor.r*(1-ratio),BarsEndColor.g*ratio+BarsStartColor.g*(1-ratio),BarsEndColor.b*ratio+BarsStartColor.b*(1-ratio),BarsEndColor.a*ratio+BarsStartColor.a*(1-ratio));
			}else _bars[i].color = Color.black;	
		}
	}
	
}
