/*
 * Holds one color per rank, and Get clamps any rank into the list's range.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ColorLookup{
	
	public List<Color> lookup = new List<Color>();
	
	public string DebugInfo = string.Empty;
	
	int maxRank = 11;
	
	public ColorLookup(){
		lookup = new List<Color>();
	}
	public Color Get(int rank){
		if(rank < 1){
			rank = 1;
		}
		// Rank 0 maps to the first entry, and rank 20 in an 11-entry list maps to the last; the
		// list needs at least one entry.
		if(rank > lookup.Count){
			rank = lookup.Count;
		}
		return lookup[rank-1];
	}
	public Color Sample(int lo,int hi, int value){
		float lerp = ((float)value)/((float)(hi-lo));
		return new Color();
	}
	public void DebugAdd(string text){
		DebugInfo += text + "\n";
	}
	
	public string ToString(){
		string mess = string.Empty;
		foreach(Color c in lookup){
			mess += c + "\n";
		}
		return mess;
	}
}
