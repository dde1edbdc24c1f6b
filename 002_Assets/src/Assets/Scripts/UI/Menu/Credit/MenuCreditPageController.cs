using System;
using UnityEngine;
using System.Collections.Generic;

public class MenuCreditPageController : UIControllerBase
{
	/// <summary>
	/// Scene references set in the inspector. Each of the five Base label objects is passed to
	/// AddChild once per label made, and the code then sets only the text and local position on the
	/// result.
	/// </summary>
	public GameObject CreditPanel;
	public GameObject CopyrightsPanel;
	public GameObject CreditsBasePositionLabel;
	public GameObject CreditsBaseNameLabel;
	public GameObject CreditsBaseSubNameLabel;
	public GameObject CopyrightsBaseTitleLabel;
	public GameObject CopyrightsBaseContentsLabel;
	public UITexture FinalTexture;
	public UILabel CreditsPageTitle;

	/// <summary>
	/// Update moves the panels only while this is true. It stays false until StartScroll fires, and
	/// touch press, touch release and the stop check also change it.
	/// </summary>
	private bool mustScroll = false;
	
	/// <summary>
	/// Screen position and Time.time of the most recent touch that began, from any finger. They are
	/// the origin and start time used to judge a swipe.
	/// </summary>
	private Vector2 initTouchPos;
	private float startTime;
	
	private Vector3 FinalTextureFinalPosition = new Vector3 (-70, -13000, 0);
	/// <summary>
	/// Restored on every enable, so the title starts from the same place each time the page opens.
	/// </summary>
	private Vector3 CreditsPageTitleStartPosition = new Vector3 (-215, 220, 0);
	
	
	//displayStatics
	private static readonly float spaceBeforeNextPosition = 20f;
	/// <summary>
	/// Gaps subtracted from the running Y while laying out credits: 50 after a name line, 25 after
	/// a sub line, and 20 more after each role block.
	/// </summary>
	private static readonly float spaceBeforeNextName = 50f;
	private static readonly float spaceBeforeNextSubName = 25f;
	/// <summary>
	/// Headings sit at x -62 and names at x -20 inside each block holder.
	/// </summary>
	private static readonly float positionLabelXLocalPosition = -62f;
	private static readonly float nameLabelXLocalPosition = -20f;
	/// <summary>
	/// A heading whose text contains Environment.NewLine is moved 17 down instead of staying at 0,
	/// which keeps the two-line heading aligned with its first name.
	/// </summary>
	private static readonly float labelYLocalPositionLineBreakSpace = -17f;
	/// <summary>
	/// A sub line is raised 20 above the slot a name would take. After a name that slot is 50
	/// lower, so the sub line ends up 30 below the preceding name.
	/// </summary>
	private static readonly float subLabelYLocalPositionSpace = 20f;
	/// <summary>
	/// With the current lists there are 123 name lines, 7 sub lines and 24 blocks. The running Y
	/// therefore drops by 123*50 + 7*25 + 24*20 = 6805, from 120 down to -6685. This start value is
	/// fixed rather than derived from that total, so adding names shrinks the roughly 315 units
	/// left above -7000.
	/// </summary>
	private static readonly float creditsStartYPosition = 120;
	private static readonly float copyrightsStartYPosition = -7000;
	/// <summary>
	/// Scroll speed in local units per second, since it is multiplied by Time.deltaTime. Being
	/// public, an inspector value can replace 0.1946. A swipe sets it to 0.3 and NormalSpeed sets
	/// it to 0.1, so the starting value does not come back after the first swipe.
	/// </summary>
	public float creditSpeed = 0.1946f;
	/// <summary>
	/// Upper limit, in seconds, on how long a gesture may take and still count as a swipe.
	/// </summary>
	private float maxSwipeTime = .5f;
	
	//Credits's Data Path
	private static readonly List<string> projectManagerList = new List<string> () {"Arlo Penfield"};
	/// <summary>
	/// Each list holds the names shown under one heading and is paired with PositionsList by index
	/// through PositionsListList. The parenthesized entries in mainArrangedList and
	/// mainCharacterVoiceList become sub lines. TestIfSubLabel picks them by block and entry index,
	/// not by text, so reordering those lists changes which lines shrink.
	/// </summary>
	private static readonly List<string> directionList = new List<string> () {"Bram Holloway"};
	private static readonly List<string> planningList = new List<string> () {"Cora Lindqvist", "Dane Whitlock", "Ezra Caldwell", "Finn Harrow",
		"Gale Ormsby", "Hugo Marsden", "Ivo Templeton", "Jory Ashcombe", "Kip Vandermeer", "Lorne Fairbank", "Milo Brandt"};
	private static readonly List<string> mainDesignList = new List<string> () {"Nell Corwin"};
	private static readonly List<string> designList = new List<string> () {"Otis Pembrook", "Pia Sundgren", "Quinn Albright", 
		"Rhea Montague", "Sela Thornbury", "Tove Hallam"};
	
	private static readonly List<string> engineList = new List<string> () {"Ugo Ferrante", "Vance Oakley", "Wren Galloway", "Yale Kessler", "Zeke Farrow", 
		"Abel Stroud", "Bodie Lennox", "Cyrus Wendell", "Dario Kestrel", "Emory Blythe", "Flint Rowan", "Gideon Sparrow", "Hollis Drake", 
		"Ivan Pelham", "Jasper Quill", "Kellan Moss", "Lyle Ashdown", "Noel Brackett"};
	private static readonly List<string> serverList = new List<string> () {"Merrick Vale", "Nolan Birch", "Orrin Crane", "Percy Haldane", "Rowan Tilbury", "Silas Greer"};
	
	private static readonly List<string> creativeList = new List<string> () {"Tobias Wick"};
	private static readonly List<string> battleList = new List<string> () {"Ulric Penhale"};
	private static readonly List<string> mainCharacterList = new List<string> () {"Vaughn Ellery","Wade Corliss"};
	private static readonly List<string> characterDesignList = new List<string> () {"Yara Bellweather","Zora Finch","Ada Merriweather",
		"Bea Lockhart","Celia Dunmore","and a lot of creators..."};
	private static readonly List<string> characterMakingList = new List<string> () {"Pixelfox", "Dina Rosewood", "Elsa Hartwell"};
	private static readonly List<string> backgroundDesignList = new List<string> () {"Felix Aldridge"};
	private static readonly List<string> effectList = new List<string> () {"Gus Wainwright", "Hal Kingsley", "Ira Sutcliffe", "Jules Fenwick"};
	private static readonly List<string> movieList = new List<string> () {"Kurt Ashland"};
	private static readonly List<string> soundList = new List<string>() {"Badger Bandit", "Lars Whitcombe", "Mort Eversley"};
	
	private static readonly List<string> mainComposedList = new List<string>(){"Arlo Penfield"};
	private static readonly List<string> mainArrangedList = new List<string>() {"Arlo Penfield","Ned Ravenscroft","(MUSIC AIRPORT INC.)"};
	private static readonly List<string> mainCharacterVoiceList = new List<string>() {"Oscar Wilmot", "(Hero)","Paula Greaves","(Lala)","Reid Castellan","(Prince Alwin)",
		"Sterling Hawke","(Leader Clive)", "Tessa Brightwater", "(Princess Liana)","Uma Kingswood","(Leader Layla)"};
	private static readonly List<string> characterVoiceList = new List<string>() {"Vera Lindholm", "Walt Pryor", "Yvette Marlowe", "Alma Trent", "Moonhopper",
		"Zane Hartley"};
	private static readonly List<string> animationList = new List<string>() {"Bria Coldwell", "Carl Dunstan", "Dirk Fallow", "Eli Granger", 
		"Ford Hensley", "Grant Ivers", "Hank Jessup", "Igor Kettering", "Jonah Lomax", "Kane Merriman"};
	
	private static readonly List<string> marketingList = new List<string>() {"Lena Norcross","Mona Oldfield","Nina Prescott","Opal Quarry","Pearl Radley"};

	private static readonly List<string> qualityList = new List<string>() {"Reese Stanway","Sage Tolliver","Tate Underhill","Ulla Verner"};
	private static readonly List<string> specialList = new List<string>() {"Val Westbrook","Wynn Yardley","Xander Ambler","Yves Barlow","Zelda Corbett","Amos Delancey","Basil Everett","Clay Fordham",
		"Doyle Gresham","Edwin Hadley","Fritz Ingram","Gordy Jarvis","Heath Kimball","Irwin Langley","Jude Mayfield","Knox Newbury","Lionel Osgood","Mason Pryce","Nash Quimby","Owen Rutherford",
		"Pierce Sallow","Rex Tanner", "and a lot of people..."};
	
	/// <summary>
	/// Block headings, shown in this order. Index i must match PositionsListList[i]; both hold 24
	/// entries. Headings are used as dictionary keys, so two equal headings make creditsMap.Add
	/// throw.
	/// </summary>
	private static readonly List<string> PositionsList = new List<string> ()
	{"Produced&Managed by",
		"Directed&Main Planning by",
		"Planning by",
		"Main Designed by",
		"Designed by",
		"Programmed by",
		"Server Basement"+ System.Environment.NewLine + "Engineering by",
		"Creative Managed by",
		"Battle Directed by",
		"Main Character Designed by",
		"Character Designed by",
		"Character Making by",
		"Background Designed by",
		"Effect Designed by",
		"Movie Created by",
		"Sound Created by",
		"Main Composed by",
		"(Main Theme)Arranged by",
		"Main Character's"+ System.Environment.NewLine + "Voice Actor",
		"Character's Voice Actor",
		"Animation Created by",
		"Marketing by",
		"Quality Assurance",
		"Special Thanks"};
	
	/// <summary>
	/// Same order as PositionsList. Index 17 is mainArrangedList and index 18 is
	/// mainCharacterVoiceList, which are the two indices TestIfSubLabel checks.
	/// </summary>
	private static readonly List<List<string>> PositionsListList = new List<List<string>> () {projectManagerList, 
		directionList,planningList,mainDesignList,designList,engineList,serverList,creativeList,
		battleList,mainCharacterList,characterDesignList,characterMakingList,backgroundDesignList,effectList,movieList,
		soundList,mainComposedList,mainArrangedList,mainCharacterVoiceList,characterVoiceList,animationList,marketingList,
		qualityList,specialList};
	
	/// <summary>
	/// Static, so it is filled on the first initializeCredits and kept for the rest of the run and
	/// across instances. totalIndex counts blocks in the order this dictionary is enumerated.
	/// </summary>
	private static Dictionary<string,List<string>> creditsMap = new Dictionary<string,List<string>>();
	
	//Copyrights's Data Path
	private static readonly List<string> copyrightsList = new List<string> () {Daldatra.Localization.getText("text_15_1729"),
	                Daldatra.Localization.getText("text_15_1730"),
	                Daldatra.Localization.getText("text_15_1731"),
	                Daldatra.Localization.getText("text_15_1732"),
	                Daldatra.Localization.getText("text_15_1733"),
	                Daldatra.Localization.getText("text_15_1734"),
	                Daldatra.Localization.getText("text_15_1735"),
	                Daldatra.Localization.getText("text_15_1736")};
	
	private static readonly List<float> copyrightsTransformList = new List<float>(){-50f, -835f, -1375f, -2820f, -3355f, -3890f, -4640f, -5265f};
	
	private static readonly List<string> copyrightsContentsList = new List<string>() {
		"Easy Save uses Elixis, an Open Source C# encryption" + System.Environment.NewLine + 
		"library created by Nikosoft under the MIT license." + System.Environment.NewLine + 
		"The details of the license are as follows:" + System.Environment.NewLine +
		System.Environment.NewLine + "'Permission is hereby granted, free of charge, to any person" + System.Environment.NewLine + 
		"obtaining a copy of this software and associated documentation" + System.Environment.NewLine +
		"files (the \"Software\"), to deal in the Software without restriction," + System.Environment.NewLine +
		"including without limitation the rights to use, copy, modify, merge," + System.Environment.NewLine +
		"publish, distribute, sublicense, and/or sell copies of the Software," + System.Environment.NewLine +
		"and to permit persons to whom the Software is furnished to do so," + System.Environment.NewLine +
		"subject to the following conditions:" + System.Environment.NewLine +
		"The above copyright notice and this permission notice shall be" + System.Environment.NewLine +
		"included in all copies or substantial portions of the Software." + System.Environment.NewLine + 
		"THE SOFTWARE IS PROVIDED \"AS IS\", WITHOUT WARRANTY" + System.Environment.NewLine +
		"OF ANY KIND, EXPRESS OR IMPLIED, INCLUDING BUT NOT" + System.Environment.NewLine + 
		"LIMITED TO THE WARRANTIES OF MERCHANTABILITY," + System.Environment.NewLine +
		"FITNESS FOR A PARTICULAR PURPOSE AND" + System.Environment.NewLine +
		"NONINFRINGEMENT. IN NO EVENT SHALL THE AUTHORS OR" + System.Environment.NewLine +
		"COPYRIGHT HOLDERS BE LIABLE FOR ANY CLAIM, DAMAGES" + System.Environment.NewLine +
		"OR OTHER LIABILITY, WHETHER IN AN ACTION OF CONTRACT," + System.Environment.NewLine +
		"TORT OR OTHERWISE, ARISING FROM, OUT OF OR IN" + System.Environment.NewLine +
		"CONNECTION WITH THE SOFTWARE OR THE USE OR OTHER" + System.Environment.NewLine + 
		"DEALINGS IN THE SOFTWARE.'",
		
		"Copyright 2010-present Facebook." + System.Environment.NewLine + System.Environment.NewLine + 
		"Licensed under the Apache License, Version 2.0 (the \"License\");" + System.Environment.NewLine + 
		"You may not use this file except in compliance with the License." + System.Environment.NewLine + 
		"You may obtain a copy of the License at" + System.Environment.NewLine +
		"http://www.apache.org/licenses/LICENSE-2.0" + System.Environment.NewLine +
		"Unless required by applicable law or agreed to in writing," + System.Environment.NewLine +
		"software distributed under the License is distributed on an" + System.Environment.NewLine +
		"\"AS IS\" BASIS, WITHOUT WARRANTIES OR CONDITIONS" + System.Environment.NewLine +
		"OF ANY KIND, either express or implied." + System.Environment.NewLine + 
		"See the License for the specific language governing" + System.Environment.NewLine +
		"permissions and limitations under the License.",
		
		"Copyright (c) 2011 Toby Hargrove (tweencraft)" + System.Environment.NewLine + System.Environment.NewLine +
		"Please direct any bugs/comments/suggestions to" + System.Environment.NewLine + 
		"http://tweencraft.example" + System.Environment.NewLine +
		"Permission is hereby granted, free of charge, to any person" + System.Environment.NewLine +
		"obtaining a copy of this software and associated documentation" + System.Environment.NewLine +
		"files (the \"Software\"), to deal in the Software without restriction," + System.Environment.NewLine +
		"including without limitation the rights to use, copy, modify, merge," + System.Environment.NewLine +
		"publish, distribute, sublicense, and/or sell copies of the Software," + System.Environment.NewLine +
		"and to permit persons to whom the Software is furnished to do so," + System.Environment.NewLine +
		"subject to the following conditions:" + System.Environment.NewLine +
		"THE SOFTWARE IS PROVIDED \"AS IS\", WITHOUT WARRANTY" + System.Environment.NewLine +
		"OF ANY KIND, EXPRESS OR IMPLIED, INCLUDING BUT NOT" + System.Environment.NewLine +
		"LIMITED TO THE WARRANTIES OF MERCHANTABILITY," + System.Environment.NewLine +
		"FITNESS FOR A PARTICULAR PURPOSE AND" + System.Environment.NewLine +
		"NONINFRINGEMENT. IN NO EVENT SHALL THE AUTHORS OR" + System.Environment.NewLine +
		"COPYRIGHT HOLDERS BE LIABLE FOR ANY CLAIM, DAMAGES" + System.Environment.NewLine + 
		"OR OTHER LIABILITY, WHETHER IN AN ACTION OF CONTRACT," + System.Environment.NewLine +
		"TORT OR OTHERWISE, ARISING FROM, OUT OF OR IN" + System.Environment.NewLine +
		"CONNECTION WITH THE SOFTWARE OR THE USE OR" + System.Environment.NewLine +
		"OTHER DEALINGS IN THE SOFTWARE." + System.Environment.NewLine + System.Environment.NewLine +
		"TERMS OF USE - EASING EQUATIONS" + System.Environment.NewLine +
		"Open source under the BSD License. Copyright (c)2001" + System.Environment.NewLine +
		"Victor Langdon All rights reserved." + System.Environment.NewLine + System.Environment.NewLine +
		"Redistribution and use in source and binary forms, with or" + System.Environment.NewLine + 
		"without modification, are permitted provided that the following" + System.Environment.NewLine +
		"conditions are met:" + System.Environment.NewLine +
		"Redistributions of source code must retain the above copyright" + System.Environment.NewLine + 
		"notice, this list of conditions and the following disclaimer." + System.Environment.NewLine +
		"Redistributions in binary form must reproduce the" + System.Environment.NewLine +
		"above copyright notice, this list of conditions and the following" + System.Environment.NewLine + 
		"disclaimer in the documentation and/or other materials provided" + System.Environment.NewLine +
		"with the distribution." + System.Environment.NewLine +
		"Neither the name of the author nor the names of contributors" + System.Environment.NewLine +
		"may be used to endorse or promote products derived from this" + System.Environment.NewLine +
		"software without specific prior written permission." + System.Environment.NewLine +
		"THIS SOFTWARE IS PROVIDED BY THE COPYRIGHT HOLDERS" + System.Environment.NewLine +
		"AND CONTRIBUTORS \"AS IS\" AND ANY EXPRESS OR IMPLIED" + System.Environment.NewLine + 
		"WARRANTIES, INCLUDING, BUT NOT LIMITED TO, THE" + System.Environment.NewLine +
		"IMPLIED WARRANTIES OF MERCHANTABILITY AND FITNESS" + System.Environment.NewLine +
		"FOR A PARTICULAR PURPOSE ARE DISCLAIMED. IN NO" + System.Environment.NewLine +
		"EVENT SHALL THE COPYRIGHT OWNER OR CONTRIBUTORS" + System.Environment.NewLine + 
		"BE LIABLE FOR ANY DIRECT, INDIRECT, INCIDENTAL, SPECIAL," + System.Environment.NewLine +
		"EXEMPLARY, OR CONSEQUENTIAL DAMAGES (INCLUDING," + System.Environment.NewLine + 
		"BUT NOT LIMITED TO, PROCUREMENT OF SUBSTITUTE" + System.Environment.NewLine +
		"GOODS OR SERVICES; LOSS OF USE, DATA, OR PROFITS;" + System.Environment.NewLine + 
		"OR BUSINESS INTERRUPTION) HOWEVER CAUSED AND ON" + System.Environment.NewLine +
		"ANY THEORY OF LIABILITY, WHETHER IN CONTRACT, STRICT" + System.Environment.NewLine +
		"LIABILITY, OR TORT (INCLUDING NEGLIGENCE OR OTHERWISE)" + System.Environment.NewLine +
		"ARISING IN ANY WAY OUT OF THE USE OF THIS SOFTWARE," + System.Environment.NewLine +
		"EVEN IF ADVISED OF THE POSSIBILITY OF SUCH DAMAGE.",
		
		"Copyright 2011 Miles Everhart" + System.Environment.NewLine + System.Environment.NewLine +
		"Licensed under the Apache License, Version 2.0 (the \"License\");" + System.Environment.NewLine +
		"You may not use this file except in compliance with the License." + System.Environment.NewLine +
		"You may obtain a copy of the License at" + System.Environment.NewLine +
		"http://www.apache.org/licenses/LICENSE-2.0" + System.Environment.NewLine +
		"Unless required by applicable law or agreed to in writing," + System.Environment.NewLine +
		"software distributed under the License is distributed on an" + System.Environment.NewLine +
		"\"AS IS\" BASIS, WITHOUT WARRANTIES OR CONDITIONS" + System.Environment.NewLine +
		"OF ANY KIND, either express or implied." + System.Environment.NewLine +
		"See the License for the specific language governing" + System.Environment.NewLine +
		"permissions and limitations under the License.",

		"Copyright 2011 Miles Everhart" + System.Environment.NewLine + System.Environment.NewLine +
		"Licensed under the Apache License, Version 2.0 (the \"License\");" + System.Environment.NewLine +
		"You may not use this file except in compliance with the License." + System.Environment.NewLine +
		"You may obtain a copy of the License at" + System.Environment.NewLine +
		"http://www.apache.org/licenses/LICENSE-2.0" + System.Environment.NewLine +
		"Unless required by applicable law or agreed to in writing," + System.Environment.NewLine +
		"software distributed under the License is distributed on an" + System.Environment.NewLine +
		"\"AS IS\" BASIS, WITHOUT WARRANTIES OR CONDITIONS" + System.Environment.NewLine +
		"OF ANY KIND, either express or implied." + System.Environment.NewLine +
		"See the License for the specific language governing" + System.Environment.NewLine +
		"permissions and limitations under the License.",

		"Copyright (c) 2012 Dorian Pratt (http://dpratt.example/)" + System.Environment.NewLine + System.Environment.NewLine +
		"Permission is hereby granted, free of charge, to any person" + System.Environment.NewLine +
		"obtaining a copy of this software and associated documentation" + System.Environment.NewLine +
		"files (the \"Software\"), to deal in the Software without restriction," + System.Environment.NewLine +
		"including without limitation the rights to use, copy, modify, merge," + System.Environment.NewLine +
		"publish, distribute, sublicense, and/or sell copies of the Software," + System.Environment.NewLine +
		"and to permit persons to whom the Software is furnished to do so," + System.Environment.NewLine +
		"subject to the following conditions:" + System.Environment.NewLine +
		"The above copyright notice and this permission notice shall be" + System.Environment.NewLine +
		"included in all copies or substantial portions of the Software." + System.Environment.NewLine +
		System.Environment.NewLine +
		"THE SOFTWARE IS PROVIDED \"AS IS\", WITHOUT WARRANTY" + System.Environment.NewLine +
		"OF ANY KIND, EXPRESS OR IMPLIED, INCLUDING BUT NOT" + System.Environment.NewLine +
		"LIMITED TO THE WARRANTIES OF MERCHANTABILITY, FITNESS" + System.Environment.NewLine +
		"FOR A PARTICULAR PURPOSE AND NONINFRINGEMENT." + System.Environment.NewLine +
		"IN NO EVENT SHALL THE AUTHORS OR COPYRIGHT HOLDERS" + System.Environment.NewLine +
		"BE LIABLE FOR ANY CLAIM, DAMAGES OR OTHER LIABILITY," + System.Environment.NewLine +
		"WHETHER IN AN ACTION OF CONTRACT, TORT OR" + System.Environment.NewLine +
		"OTHERWISE, ARISING FROM, OUT OF OR IN CONNECTION" + System.Environment.NewLine +
		"WITH THE SOFTWARE OR THE USE OR OTHER DEALINGS" + System.Environment.NewLine +
		"IN THE SOFTWARE." + System.Environment.NewLine,

		"Twitter4J Copyright (c) 2007-2010, Calvin Rourke" + System.Environment.NewLine +
		"All rights reserved." + System.Environment.NewLine +
		"Licensed under the Apache License, Version 2.0 (the \"License\");" + System.Environment.NewLine +
		"You may not use this file except in compliance with the License." + System.Environment.NewLine +
		"You may obtain a copy of the License at" + System.Environment.NewLine +
		"http://www.apache.org/licenses/LICENSE-2.0" + System.Environment.NewLine +
		"Unless required by applicable law or agreed to in writing, software" + System.Environment.NewLine +
		"distributed under the License is distributed on an \"AS IS\" BASIS," + System.Environment.NewLine +
		"WITHOUT WARRANTIES OR CONDITIONS OF ANY KIND, either" + System.Environment.NewLine +
		"express or implied." + System.Environment.NewLine +
		"See the License for the specific language governing" + System.Environment.NewLine +
		"permissions and limitations under the License." + System.Environment.NewLine +
		"Twitter4J SUBCOMPONENTS:" + System.Environment.NewLine +
		"Twitter4J includes software from JSON. org to parse JSON" + System.Environment.NewLine + 
		"response from the Twitter API. You can see the license term at" + System.Environment.NewLine +
		"http://www.JSON.org/license.html",
		
		"Twitter4J includes software from JSON.org to parse JSON" + System.Environment.NewLine + 
		"response from the Twitter API. You can see the license term at" + System.Environment.NewLine +
		"http://www.JSON.org/license.html"
		
	};

	/// <summary>
	/// Unity runs Start once, after the first OnEnable. Music is therefore started only here:
	/// re-enabling the page lays out and scrolls again but does not call PlayBGM again.
	/// </summary>
	void Start()
	{
		// A missing clip only logs an error. The page still lays out and scrolls, just without
		// music.
		AudioClip audioClip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "maintheme_full", true);
		if(audioClip == null){
			Debug.LogError("BGMリソース存在しない！");
		}else{
			Singleton<SoundManager>.Instance.PlayBGM(audioClip, true, false);
		}
	}
	
	void OnEnable()
	{
		initialize();
		// Cleared so the panels stay still until the new StartScroll call made below.
		mustScroll = false;
		// Update translates the panels, so they are put back at the origin before a new pass. The
		// label positions are all relative to them.
		CreditPanel.transform.localPosition = new Vector3 (0, 0, 0);
		CopyrightsPanel.transform.localPosition = new Vector3 (0, 0, 0);
		// Invoke looks StartScroll up by name, so renaming the method silently stops the scroll
		// from ever starting.
		Invoke ("StartScroll", 2);
		SetAtlasTexture (false);
		SetLabelText (false);
	}
	
	/// <summary>
	/// Called only through Invoke from OnEnable, two seconds after enabling.
	/// </summary>
	void StartScroll(){
		mustScroll = true;
	}
	
	/// <summary>
	/// Called through Invoke two seconds after a Moved touch frame. It sets 0.1, not the starting
	/// creditSpeed.
	/// </summary>
	void NormalSpeed(){
		creditSpeed = .1f;
	}
	
	
	/// <summary>
	/// Input is read first, so a press this frame already blocks this frame's move.
	/// </summary>
	void Update(){
		ControlInputTouch ();
		if (mustScroll == false) {
			return;
		}
		
		// Checked in world space. Once the final texture rises to y 0 scrolling stops; a later
		// touch release sets mustScroll again, but this check clears it on the next frame.
		if (FinalTexture.transform.position.y >= 0) {
			mustScroll = false;
		} else if (mustScroll) {
			CreditPanel.transform.Translate (Vector3.up * Time.deltaTime * creditSpeed);
			CopyrightsPanel.transform.Translate (Vector3.up * Time.deltaTime * creditSpeed);
		}
	}
	
	
	private void ControlInputTouch(){
		if(Input.touchCount > 0)
		{
			// Only touch index 0 is checked for pause and resume. A release also sets mustScroll
			// before StartScroll has fired, so lifting a finger during the first two seconds
			// starts the scroll early.
			if (Input.GetTouch(0).phase == TouchPhase.Began){
				mustScroll = false;
			}
		}
		
		if(Input.touchCount > 0)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Ended){
				mustScroll = true;
			}
		}
		
		// Counts the touches seen so far this frame that have not ended or been canceled.
		int count = 0;
		foreach (var touch in Input.touches){
			
			// Any finger that begins overwrites the swipe origin, including a second finger.
			if (touch.phase == TouchPhase.Began){
				initTouchPos = touch.position;
				startTime = Time.time;
			}
			
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				continue;
			
			count++;
			// Only the first touch still in contact is tested for a swipe.
			if (count == 1){
				
				if (touch.phase == TouchPhase.Moved){
					float gestureTime = Time.time - startTime;
					
					// Points from the current position back to the origin, so a finger moving up
					// gives a downward vector. For example, an origin of (100,100) and a position
					// of (100,200) give (0,-1), and the dot product with -up is 1.
					Vector2 direction = (initTouchPos - touch.position).normalized;
					
					// A dot product above 0.8 means within about 37 degrees of straight up. The
					// finger must also have moved more than 20 pixels within 0.5 seconds. Only
					// then is the speed raised to 0.3.
					if (Vector2.Dot(direction, -Vector2.up) > 0.8 && Vector2.Distance(initTouchPos,touch.position) > 20f && gestureTime < maxSwipeTime) {
						creditSpeed = 0.3f;
					}
					// Scheduled on every Moved frame, swipe or not, so several resets can be
					// pending at once. The earliest one lowers the speed about two seconds after
					// the touch's first Moved frame.
					Invoke ("NormalSpeed", 2);
				}
			}
		}
	}
	
	
	
	
	
	/// <summary>
	/// Marks which names become sub lines, from the block index and the entry index within it.
	/// Block 17, entry 2 is the third entry of mainArrangedList. In block 18 every odd entry (1, 3,
	/// 5 …) of mainCharacterVoiceList is a sub line, so its names and parenthesized parts must keep
	/// alternating.
	/// </summary>
	private bool TestIfSubLabel(int positionCpt, int nameCpt){
		if (positionCpt == 17 && nameCpt == 2) {
			return true;
		}
		
		if (positionCpt == 18 && nameCpt % 2 != 0) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Resets the title and final texture positions, then builds the credit labels and the license
	/// labels under the panels.
	/// </summary>
	private void initialize(){
		CreditsPageTitle.transform.localPosition = CreditsPageTitleStartPosition;
		FinalTexture.transform.localPosition = FinalTextureFinalPosition;
		initializeCredits ();
		initializeCopyrights ();
	}
	
	private void initializeCredits(){
		
		float baseYCoordinate = creditsStartYPosition;
		int totalIndex = 0;
		
		// Filled only when empty, which keeps the static map from being added to again on later
		// enables.
		if (creditsMap.Count == 0) {
			for (int i=0; i< PositionsList.Count; i++) {
				creditsMap.Add (PositionsList [i], PositionsListList [i]);
			}
		}
		

		// Each pass makes one holder at the running Y and lays out its heading and names relative
		// to it. localSpace is the offset inside the holder, and baseYCoordinate advances by the
		// same amounts so that the next holder starts below this one.
		foreach(KeyValuePair<string,List<string>> pair in creditsMap){
			float localSpace = 0f;
			// The holder takes its name from the heading text, so each block can be found by
			// heading in the hierarchy.
			GameObject baseGameObjectPosition = new GameObject();
			baseGameObjectPosition.transform.parent = CreditPanel.transform;
			baseGameObjectPosition.Reset();
			baseGameObjectPosition.transform.localPosition = new Vector3(0,baseYCoordinate,0);
			GameObject positionLabel = baseGameObjectPosition.AddChild(CreditsBasePositionLabel);
			UILabel positionUiLabel = positionLabel.GetComponent<UILabel>();
			string key = pair.Key;
			baseGameObjectPosition.name = key;
			positionUiLabel.text =key;
			
			// Tests for the same Environment.NewLine used to build the two-line headings.
			if(positionLabel.GetComponent<UILabel>().text.Contains(System.Environment.NewLine)){
				positionLabel.transform.localPosition = new Vector3(positionLabelXLocalPosition, labelYLocalPositionLineBreakSpace, 0);
			}else{
				positionLabel.transform.localPosition = new Vector3(positionLabelXLocalPosition, 0, 0);
			}
			
			for (int i=0; i<pair.Value.Count; i++) {
				// Worked example for block 18: entry 0 is a name at 0 (localSpace becomes -50),
				// entry 1 is a sub line at -30 (-75), entry 2 is a name at -75 (-125), and entry 3
				// is a sub line at -105.
				if(TestIfSubLabel(totalIndex, i)){
					
					GameObject subName = baseGameObjectPosition.AddChild(CreditsBaseSubNameLabel);
					subName.GetComponent<UILabel> ().text = pair.Value [i];
					subName.transform.localPosition = new Vector3 (nameLabelXLocalPosition, localSpace + subLabelYLocalPositionSpace, 0);
					localSpace -= spaceBeforeNextSubName;
					baseYCoordinate -= spaceBeforeNextSubName;
					
				}else{
					
					GameObject name = baseGameObjectPosition.AddChild(CreditsBaseNameLabel);
					name.GetComponent<UILabel> ().text = pair.Value [i];
					// A name sits at the current localSpace and then moves localSpace and the
					// running Y down by 50. For the first block, the single name at 0 takes the
					// running Y from 120 to 70, and the gap below then takes it to 50, where the
					// second block starts.
					name.transform.localPosition = new Vector3 (nameLabelXLocalPosition, localSpace, 0);
					localSpace -= spaceBeforeNextName;
					baseYCoordinate -= spaceBeforeNextName;
				}
			}
			
			// Extra gap between blocks, added once per heading whatever the number of names.
			baseYCoordinate -= spaceBeforeNextPosition;
			totalIndex++;
		}
	}
	
	private void initializeCopyrights(){
		
		// Inside each holder, the title sits at y -50 and the body 40 lower at -90, both at x -65.
		var copyrightContentsLabelBaseLocalPosition = new Vector3 (-65, -90, 0);
		var copyrightTitleLabelBaseLocalPosition = new Vector3 (-65, -50, 0);
		 
		Transform baseTransform = CopyrightsPanel.transform.GetChild (0);
		baseTransform.localPosition = new Vector3 (0, copyrightsStartYPosition, 0);
		
		for (int i=0; i<copyrightsContentsList.Count; i++) {
			GameObject CopyrightsTitleholder = new GameObject();
			CopyrightsTitleholder.transform.parent = baseTransform;
			CopyrightsTitleholder.Reset();
			// The holder's Y comes from the hand-set table, not from the height of the text before
			// it.
			CopyrightsTitleholder.transform.localPosition = new Vector3(0, copyrightsTransformList[i], 0);
			GameObject titleLabel = CopyrightsTitleholder.AddChild(CopyrightsBaseTitleLabel);
			UILabel titleUiLabel = titleLabel.GetComponent<UILabel>();
			string key = copyrightsList[i];
			CopyrightsTitleholder.name = key;
			titleUiLabel.text = key;
			titleLabel.transform.localPosition = copyrightTitleLabelBaseLocalPosition;
			
			GameObject contentsLabel = CopyrightsTitleholder.AddChild(CopyrightsBaseContentsLabel);
			contentsLabel.GetComponent<UILabel> ().text = copyrightsContentsList[i];
			contentsLabel.transform.localPosition = copyrightContentsLabelBaseLocalPosition;
		}
	}
}
