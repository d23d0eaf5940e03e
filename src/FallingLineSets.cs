/*
 * Holds the state of one group of falling GameLine objects: the lines, a falling flag, stop
 * indices and two four-slot object arrays sized like GameLine.LinePieces. It has no logic beyond
 * appending lines, and its public properties are for callers to read and set.
 */
using System.Collections.Generic;
using UnityEngine;

public class FallingLineSets {
	public bool IsFalling { get; set; }

	private List<GameLine> fallingLines = new List<GameLine >();
	public List<GameLine> FallingLines {
		get { return fallingLines; }
		set { fallingLines = value; }
	}

	public int IndexToCheck {get;set;}

	private GameObject [] belowLineToStartCheck = new GameObject[4];
	public GameObject[] BelowLineToStartCheck {
		get { return belowLineToStartCheck; }
		set { belowLineToStartCheck = value; }
	}

	private GameObject [] aboveLineToStartCheck = new GameObject[4];
	public GameObject[] AboveLineToStartCheck {
		get { return aboveLineToStartCheck; }
		set { aboveLineToStartCheck = value; }
	}

	public int LineStopIndex {get;set;}

	public int FallingLineStopIndex {get;set;}
	
	public bool IsPlayerSet { get; set; }
	
	public void AddLine(GameLine gameLine) {
		fallingLines.Add (gameLine);
	}
}
