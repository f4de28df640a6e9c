using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Wrapper for the Unity Animation Class that allows for queueing of animations
/// Also allows for a grouping of animations to allow for quick access of In, Idle, Out animations without the check for the suffix
/// </summary>
/// 
public class AnimationManager : MonoBehaviour {

	#region Internal Classes

	/// <summary>
	/// Individual members of the grouping that contain the clip data
	/// </summary>
	[Serializable]
	public class AnimationGrouping
	{
		//References to main animations
		public AnimationItem animIn;
		public AnimationItem anim;
		public AnimationItem animOut;

		public AnimationItem activeAnim;

		public AnimationGrouping linkedAnim;

		//Items for weighting of additional variations
		public List<AnimationItem> variations = new List<AnimationItem>();
		public List<float> variationWeighting = new List<float>();
		private ShuffleBag<int> weightShuffle;
		public int nextAnimVariation = -1;
		
		/// <summary>
		/// Links the animation associated with the anim clip, if there is one.
		/// </summary>
		/// <param name="a"></param>
		public void LookupLinkedAnim(AnimationManager a)
		{
			if( anim != null && anim.linkedAnimName != null )
			{
				linkedAnim = a.FindAnimation(anim.linkedAnimName);
			}
		}

		/// <summary>
		/// Adds generated animation item to correct item based on the suffix
		/// </summary>
		/// <param name="a">AnimationItem that will be the underlying representation of the animation clip</param>
		/// <param name="mSuffix">Suffix string - in, out, variant, anything else will be considider the key animation</param>
		public void AddAnim(AnimationItem a, string mSuffix)
		{
			// Variant suffixes start with "_" because the name is split at its last underscore, so
			// "Idle__2" yields the suffix "_2". Variants copy loop, speed and blend from the key
			// clip if it has already been added.
			if(mSuffix.StartsWith("_", StringComparison.OrdinalIgnoreCase))
			{
				if( anim != null )
				{
					a.m_Loop = anim.m_Loop;
					a.m_Speed = anim.m_Speed;
					a.m_BlendTime = anim.m_BlendTime;
				}
				
				variations.Add(a);
				variationWeighting.Add(a.m_variantWeighting);
			}
			else if(mSuffix.Equals("in", StringComparison.OrdinalIgnoreCase))
			{
				if( activeAnim == null )
				{
					activeAnim = a;
				}

				animIn = a;
			}
			else if(mSuffix.Equals("out", StringComparison.OrdinalIgnoreCase))
			{
				if( activeAnim == null )
				{
					activeAnim = a;
				}
								
				animOut = a;
			}
			else
			{
				// The key clip also overwrites the timing of variants added before it, so these
				// settings end up the same whatever order the list is in.
				anim = a;
				activeAnim = a;

				// The key clip's weight is appended after any variant weights that came first, so
				// list positions do not follow variation indices. The bag is built from the items
				// themselves instead.
				variationWeighting.Add(a.m_variantWeighting);

				for( int i = 0; i < variations.Count; i++ )
				{
					variations[i].m_Loop = anim.m_Loop;
					variations[i].m_Speed = anim.m_Speed;
					variations[i].m_BlendTime = anim.m_BlendTime;
				}
			}
		}

		/// <summary>
		/// Remove an AnimationItem - finds it and sets object reference to it to null
		/// </summary>
		/// <param name="a">AnimationItem</param>
		/// <returns></returns>
		public bool removeAnim(AnimationItem a)
		{
			// A variant is removed only from the variations list. The named slots are cleared only
			// when the item was not a variant.
			if(variations.Remove(a) == false)
			{
				if(animIn == a)
					animIn = null;
				if(anim == a)
					anim = null;
				if(animOut == a)
					animOut = null;
				if( activeAnim == a )
					activeAnim = null;
			}

			// True means the group is now empty.
			if(animIn == null && anim == null && animOut == null && variations.Count == 0)
				return true;

			return false;
		}

		/// <summary>
		/// Adds an animation to the animation list as long as it isn't already there.
		/// </summary>
		/// <param name="a">Target animation component</param>
		/// <param name="anim">Animation Item you want to add</param>
		/// <param name="animKey">Generated string to use as the key</param>
		private void AddClip(Animation a, AnimationItem anim, string animKey)
		{
			//API check that the animation does not already exist as well as the animation.m_Clip is populated
			if( a[animKey] == null && anim.m_Clip != null)
			{
				a.AddClip( anim.m_Clip, animKey );
				a [animKey].wrapMode = anim.m_Loop;
				a [animKey].layer = anim.m_Layer;
				// The clip is played right after it is added so that mixing works. Each later clip
				// stops the ones before it.
				a.Play( animKey, PlayMode.StopAll ); // play so that mix works, also leaves you with the correct running anim when you pause / resume at boot.

				//See if there is extra bone injection data.
				if( anim.m_MixTransformData )
				{
					anim.m_MixTransformData.AddMixingTransforms( a.transform, a[ animKey ] );
				}
			}
		}
		
		/// <summary>
		/// Adds an animation generated with the AnimationManager class's suffixes to the animation list
		/// </summary>
		/// <param name="a">Target Animation</param>
		/// <param name="animationName">Base animation clip name</param>
		internal void AddClipItem( Animation a, string animationName )
		{
			if( animIn != null )
			{
				AddClip( a, animIn, animationName + "_in" );
			}
			
			if( anim != null )
			{
				AddClip( a, anim, animationName );
			}
			
			if( animOut != null )
			{
				AddClip( a, animOut, animationName + "_out" );
			}
			
			//if we have multiple key animations then we need to add all of them as named clips
			//geneally these are your idle animations and the main anim variable will be the first extra
			for (int i = 0; i < variations.Count; i++)
			{
				AddClip( a, variations[i], string.Format("{0}_{1}", animationName, i + 1 ) );
			}

			//Generate shuffle bag
			if( variations.Count > 0 )
			{
				// This reads anim, so a group that has variations but no key clip fails here.
				float totalWeights = anim.m_variantWeighting;
				for( int i = 0; i < variations.Count; i++ )
				{
					totalWeights += variations[i].m_variantWeighting;
				}

				// Each weight is scaled to tenths of a ten-slot bag and floored, so the key clip
				// takes the first slots and variation i fills the next ones with the value i+1.
				// Example: weights 1, 1, 2 total 4, giving the key 2 slots, variation one 2 slots
				// (value 1) and variation two 5 slots (value 2). Slots left over after flooring
				// stay 0, which also picks the key clip.
				int prev = Mathf.FloorToInt( ( anim.m_variantWeighting / totalWeights ) * 10 );
				int[] bagContents = new int[10];

				for( int i = 0; i < variations.Count; i++ )
				{
					int weight = Mathf.FloorToInt( ( variations[i].m_variantWeighting / totalWeights ) * 10 );

					for( int j = prev; j < prev + weight; j++ )
					{
						bagContents[j] = i+1;
					}

					prev = prev + weight;
				}

				weightShuffle = new ShuffleBag<int>( bagContents );
			}
		}

		/// <summary>
		/// Finds and retrieves the correct animation associated with the suffix
		/// </summary>
		/// <param name="animName">AnimationItem that is played</param>
		/// <returns></returns>
		internal AnimationItem GetAnimationItem( string animName )
		{
			if( animIn != null && animName.Equals( animIn.m_Name ) )
			{
				return animIn;
			}
			else if(animOut != null && animName.Equals( animOut.m_Name ))
			{
				return animOut;
			}

			// In and out clips are matched by name first, so they never consume a draw from the
			// bag.
			if( weightShuffle != null )
			{
				int next = 0; 

				// A variation forced by a linked group is used once and then cleared, so the
				// linked groups play matching variations.
				if( nextAnimVariation != -1 )
				{
					next = nextAnimVariation;
					nextAnimVariation = -1;
				}
				else
				{
					next = weightShuffle.Next();
				}

				// The pick is passed on to the linked group, so its next GetAnimationItem call
				// uses the same index.
				if( linkedAnim != null )
				{
					linkedAnim.nextAnimVariation = next;
				}

				if( next == 0 )
				{
					return anim;
				}
				else 
				{
					next = next - 1;
					// A bag value past the end of the variation list returns null, and the caller
					// then queues nothing.
					if(next < variations.Count)
					{
						return variations[ next ];
					}
				}

				return null;
			}
			else
			{
				nextAnimVariation = -1;
				return anim;
			}
		}

		internal AnimationItem GetAnimationItemForType( string mType )
		{
			if(mType.Equals("in", StringComparison.OrdinalIgnoreCase))
			{
				return animIn;
			}
			else if(mType.Equals("out", StringComparison.OrdinalIgnoreCase))
			{
				return animOut;
			}

			return anim;
		}

		public bool IsAnimPlaying( Animation animation, bool includeInOut = false )
		{
			bool isPlaying = false;
			
			if( includeInOut )
			{
				if( animIn != null )
				{
					isPlaying = CheckPlayStatus( animation, animIn );
				}
				if( !isPlaying && animOut != null )
				{
					isPlaying = CheckPlayStatus( animation, animOut );
				}
			}
			
			// The key clip is always checked, so a group without a key clip fails here.
			isPlaying = isPlaying | CheckPlayStatus( animation, anim );
			
			if( !isPlaying )
			{
				foreach( AnimationItem other in variations )
				{
					if( CheckPlayStatus( animation, other ) )
					{
						return true;
					}
				}
			}
			else
			{
				return true;
			}
			
			return false;
		}
		
		private bool CheckPlayStatus( Animation animation, AnimationItem other )
		{
			// A non-looping clip counts as finished once normalizedTime reaches 1, even while
			// Unity still reports it as playing.
			return animation.IsPlaying(other.m_Name) && ( other.m_Loop == WrapMode.Loop || animation[ other.m_Name ].normalizedTime < 1f );
		}

		internal void DebugBagState( Animation animation, bool includeInOut )
		{
			if( includeInOut )
			{
				if( animIn != null && animation.IsPlaying( animIn.m_Name ) )
				{
					Debug.Log( animIn.m_Name );
				}
				if( animOut != null && animation.IsPlaying( animOut.m_Name ) )
				{
					Debug.Log( animOut.m_Name );
				}
			}
			
			// This reads anim without a null check.
			if( animation.IsPlaying( anim.m_Name ) )
			{
				Debug.Log( anim.m_Name );
			}
			else
			{
				for( int i = 0; i < variations.Count; i++ )
				{
					if( animation.IsPlaying( variations[ i ].m_Name ) )
					{
						Debug.Log( variations[ i ].m_Name );
					}
				}
			}
		}

		/// <summary>
		/// Used to modify the speed of all animations at once, used to sync up CurvedWorlAutoScroll with the 
		/// run animations
		/// </summary>
		/// <param name="mSpeed">Animation playback speed</param>
		public void SetAnimGroupSpeed(float mSpeed)
		{
			if( animIn != null )
				animIn.m_Speed = mSpeed;
			if( anim != null )
				anim.m_Speed = mSpeed;
			if( animOut != null )
				animOut.m_Speed = mSpeed;

			for( int i = 0; i < variations.Count; i++ )
			{
				variations[i].m_Speed = mSpeed;
			}
		}
	}

	/// <summary>
	/// Internal class to stored the speed, clip and naming data for an individual animation
	/// </summary>
	[Serializable]
	public class AnimationItem
	{
		public string m_Name;
		public AnimationClip m_Clip;
		public WrapMode m_Loop;
		public float m_BlendTime = 0.1f;
		public float m_Speed = 1f;
		public int m_Layer;
		public MixingTransformData m_MixTransformData;

		public float m_variantWeighting = 1f;

		public string linkedAnimName;
	}
	#endregion

	#region Public Variables

	/// <summary>
	/// Play: Clears the queue and plays the animation without crossfading
	/// CrossFade: Adds fading animation item to play and old animations to a fadeout queue
	/// Queue: Adds item to queue
	/// CrossFadeQueue: Adds item to queue and crossfades into it
	/// </summary>
	public enum ePLayType
	{
		Play,
		CrossFade,
		Queue,
		CrossFadeQueue		
	}

	/// <summary>
	/// Public list that we populate to allow us to add/remove animations from the AnimationManager without
	/// the whole black box of the Unity Animation.
	/// </summary>
	public List<AnimationItem> m_AnimationList;

	private Dictionary<string, AnimationGrouping> m_AnimGroups;
	private string currentAnimation = string.Empty;
	/// <summary>
	/// This is used to set the internals of AnimationQueue for debugging purposes
	/// </summary>
	/// <value>The output debug to console.</value>
	public bool DebugOutput
	{
		set
		{
			animationQueue.DebugOutput = value;
		}
		get
		{
			return animationQueue.DebugOutput;
		}
	}

	public string CurrentAnimation
	{
		get
		{
			return currentAnimation;
		}
	}

	public Animation m_Animation { get { return animationQueue.m_Animation; } set { animationQueue.m_Animation = value; } }

	/// <summary>
	/// Used attached to any animations we want to play from the manager to allow us to 
	/// mix in different animations at will and to sync the animation speed from the curved world
	/// controller
	/// </summary>
	private AnimationQueue animationQueue = new AnimationQueue();
	#endregion

	#region Local Functions
	/// <summary>
	/// Called on Start to pre-generate all animation items for use later in the life of the manager
	/// </summary>
	private void Start() {
		InitializeAnimationData();
	}

	public void SetAnimationComponent( Animation a )
	{
		animationQueue.m_Animation = a;
	}

	/// <summary>
	/// Checks for existance of the control string / animation script then creates all the AnimationItems
	/// and adds them to the list.
	/// </summary>
	private void InitializeAnimationData()
	{
		AnimationItem anim;
		string subName;
		string mainAnimKey;

		if ( m_AnimationList != null && m_AnimationList.Count > 0 )
		{
			m_AnimGroups = new Dictionary<string, AnimationGrouping>();

			//for every animation in the animation list
			for(int i = 0; i < m_AnimationList.Count; i++)
			{
				anim = m_AnimationList[ i ];

				//get the index of the suffix demarcation line "_"
				int suffixIndex = anim.m_Name.LastIndexOf('_');
				//set key
				mainAnimKey = anim.m_Name.Substring(0, Mathf.Max(suffixIndex, 0));
				//the suffix itself
				subName = anim.m_Name.Substring(suffixIndex + 1, anim.m_Name.Length - suffixIndex - 1);
				
				
				// Any other suffix is treated as part of the name, so "Run_fast" forms its own
				// group under the full name.
				if ( !subName.Equals( "in", StringComparison.OrdinalIgnoreCase ) && !subName.Equals( "out", StringComparison.OrdinalIgnoreCase ) && !subName.StartsWith( "_", StringComparison.OrdinalIgnoreCase ) )
				{
					//if suffix not in, out, n put it in the key animation
					mainAnimKey = anim.m_Name;
					subName = "";
				}
				
				if (!m_AnimGroups.ContainsKey(mainAnimKey))
				{
					m_AnimGroups.Add(mainAnimKey, new AnimationGrouping());
				}
				
				m_AnimGroups[mainAnimKey].AddAnim(anim, subName);
			}
		}

		//Lookup any "linked" anims
		foreach( KeyValuePair<string,AnimationGrouping> entry in m_AnimGroups )
		{
			entry.Value.LookupLinkedAnim( this );
		}

		//Once we've finished setting up the folder, clear the list as we don't need it on the device
		m_AnimationList = null;
	}

	/// <param name="mAnimationKey">animation string without the MainPiece or SubPiece suffixes of _key _in _out</param>
	/// <param name="clear">play the animation straight away instead of crossfading</param>
	/// <param name="force">play the in animation of the group first if there is one</param>
	/// <param name="fadeOut">crossfade through the out animation of the last played group if there is one</param>
	public void PlayAnimation( string mAnimationKey, bool clear = false, bool force = true, bool fadeOut = true )
	{
		if( m_Animation != null )
		{
			string[] names = GetAnimationNameAndSuffix( mAnimationKey );
			string mainKey = names[0];

			if(m_AnimGroups.ContainsKey(mainKey) == false )
				return;
			
			//retrieve the animation group
			AnimationGrouping animGroup = m_AnimGroups[mainKey];

			AnimationGrouping currentGroup = null;
			if( m_AnimGroups.ContainsKey( currentAnimation ) )
			{
				currentGroup = m_AnimGroups[ currentAnimation ];

				// A forced variation is kept only when the previous group is linked to this one.
				// Otherwise it is discarded.
				if( animGroup != null && currentGroup != null && animGroup.nextAnimVariation != -1 && currentGroup.linkedAnim != animGroup )
				{
					animGroup.nextAnimVariation = -1;
				}

				// A group that has finished playing no longer counts as current, so no out clip is
				// chained from it.
				if( m_AnimGroups[ currentAnimation ].IsAnimPlaying( m_Animation ) == false )
				{
					currentAnimation = string.Empty;
					currentGroup = null;
				}
			}

			string outAnimKey = string.Empty;

			if( m_Animation[ mAnimationKey ] != null )
			{
				//Check if the animation is currently playing and matches - don't do anything if it does
				if( animGroup.IsAnimPlaying( m_Animation ) && currentAnimation == mAnimationKey )
				{
					animationQueue.StopAnimation( mAnimationKey );
				}

				//Get last played animGroup Key
				//helps handle animations ending abruptly to blend out correctly
				bool animFound = false;
				outAnimKey = currentAnimation + "_out";
				// Once the previous group's out clip is queued, the new clip, or its in clip,
				// crossfades from the end of that out clip.
				if( clear == false && m_Animation[ outAnimKey ] != null && fadeOut )
				{
					// currentGroup is non-null here, because the out key is only found when
					// currentAnimation still names a playing group.
					PlayAnimationFromGroup( ePLayType.CrossFade, outAnimKey, currentGroup.animOut );
					currentAnimation = mAnimationKey;

					string animInKey = mAnimationKey + "_in";
					if( force && m_Animation[ animInKey ] != null )
					{
						PlayAnimationFromGroup( ePLayType.CrossFadeQueue, animInKey, animGroup.animIn );
						animFound = PlayAnimationFromGroup( ePLayType.Queue, mAnimationKey, animGroup.GetAnimationItem( mAnimationKey ) );
					}
					else
					{
						animFound = PlayAnimationFromGroup( ePLayType.CrossFadeQueue, mAnimationKey, animGroup.GetAnimationItem( mAnimationKey ) );
					}
				}
				else
				{
					currentAnimation = mAnimationKey;

					string animInKey = mAnimationKey + "_in";
					if( force && m_Animation[ animInKey ] != null )
					{
						PlayAnimationFromGroup( clear ? ePLayType.Play : ePLayType.CrossFade, animInKey, animGroup.animIn );
						animFound = PlayAnimationFromGroup( ePLayType.CrossFadeQueue, mAnimationKey, animGroup.GetAnimationItem( mAnimationKey ) );
					}
					else
					{
						animFound = PlayAnimationFromGroup( clear ? ePLayType.Play : ePLayType.CrossFade, mAnimationKey, animGroup.GetAnimationItem( mAnimationKey ) );
					}
				}

				// A non-looping clip that was queued is followed by its group's out clip.
				if( animFound && m_Animation[ mAnimationKey ].wrapMode == WrapMode.Once )
				{
					outAnimKey = mAnimationKey + "_out";
					if( m_Animation[ outAnimKey ] != null )
					{
						PlayAnimationFromGroup( ePLayType.Queue, outAnimKey, animGroup.animOut );
					}
				}
			}
		}
	}

    /// <summary>
    /// Instantly gets you get clip length from Unity anim compon
    /// </summary>
    /// <param name="animClipName"></param>
    /// <returns></returns>
	public float GetAnimationLength( string animClipName )
	{
		if( m_Animation[ animClipName ] != null )
		{
			return m_Animation[ animClipName ].clip.length;
		}

		return 0f;
	}

	/// <summary>
	/// This should only be used internally when we are adding queued animations that are in response to a crossfade
	/// </summary>
	/// <param name="mAnimationKey"></param>
	/// <param name="force"></param>
	public void PlayAnimationInstant( string mAnimationKey, bool force = true )
	{
		PlayAnimation( mAnimationKey, true, force );
	}

	/// <summary>
	/// Returns the animation siffix and animation name split into an array {AnimName, AnimSuffix}
	/// </summary>
	/// <param name="animationName"></param>
	/// <returns></returns>
	public static string[] GetAnimationNameAndSuffix( string animationName )
	{
		// GetAnimationNameAndSuffix has the same rule as InitializeAnimationData; a name with no
		// underscore is a key on its own.
		int index = animationName.LastIndexOf('_');
		string startKey = animationName.Substring(0, Mathf.Max(index, 0));
		string subName = animationName.Substring(index + 1, animationName.Length - index - 1);

		if ( !subName.Equals("in", StringComparison.OrdinalIgnoreCase) && !subName.Equals("out", StringComparison.OrdinalIgnoreCase) && !subName.StartsWith("_", StringComparison.OrdinalIgnoreCase) )
		{
			startKey = animationName;
			subName = null;
		}

		return new string[] { startKey, subName };
	}

	/// <summary>
	/// Plays the animation item of the group matching the key's suffix with the given play type
	/// </summary>
	/// <param name="type">The animation method to play the animation with in animation queue</param>
	/// <param name="animKey">Animation string including any _in _out suffix</param>
	public void PlayAnimation( ePLayType type, string animKey )
	{
		string[] names = GetAnimationNameAndSuffix( animKey );
		AnimationGrouping animGroup = FindAnimation( names[0] );

		if( animGroup != null )
		{
			AnimationItem animItem = animGroup.anim;
			if( names[1] != null )
			{
				animItem = animGroup.GetAnimationItemForType( names[1] );
			}

			if( animItem != null )
			{
				PlayAnimationFromGroup( type, animKey, animItem );
			}
		}
	}

	/// <summary>
	/// Handles sending the animation item (if it is not null) to the queue.
	/// </summary>
	/// <param name="type">The animation method to play the animation with in animation queue</param>
	/// <param name="animKey">Animation string without the MainPiece or SubPiece suffixes of _key _in _out</param>
	/// <param name="animItem">AnimationItem that has the Animation Clip and naming convention</param>
	private bool PlayAnimationFromGroup(ePLayType type, string animKey, AnimationItem animItem)
	{
		if (animItem != null)
		{
			animationQueue.AddItemToQueue( animItem, type );
			return true;
		}

		return false;
	}

	public void PreLoadAnimation()
	{
		// Groups are built lazily in case this is called before Start.
		if(m_AnimGroups == null)
			InitializeAnimationData();

		if(m_Animation != null)
		{
			foreach( KeyValuePair<string, AnimationGrouping> item in m_AnimGroups)
			{
				string name = item.Key;
				AnimationGrouping animGroup = item.Value;
				animGroup.AddClipItem(m_Animation, name);
			}
		}
	}
	#endregion

	#region Public Functions
	/// <summary>
	/// Finds the AnimationGrouping by Key name
	/// </summary>
	/// <param name="animName">Key name of the animation group</param>
	/// <returns></returns>
	public AnimationGrouping FindAnimation(string animName)
	{
		return m_AnimGroups.ContainsKey( animName ) == false ? null : m_AnimGroups[ animName ];
	}

	/// <summary>
	/// Stops the current animation by disabling it.
	/// </summary>
	public void Stop()
	{
		m_Animation.wrapMode = WrapMode.Default;
		animationQueue.StopAllAnimations();
		currentAnimation = string.Empty;
	}

	/// <summary>
	/// Checks what animation is playing
	/// </summary>
	public bool IsPlayingAnyAnim()
	{
		return m_Animation.isPlaying;
	}

	public bool IsPlaying( string name )
	{
		return m_Animation.IsPlaying( name );
	}

	public AnimationState GetAnimationState(string name)
	{
		return m_Animation[ name ];
	}

	/// <summary>
	/// Checks if a specific animation item is currently playing
	/// </summary>
	public bool IsPlayingTypeOf( string animName )
	{
		return m_AnimGroups.ContainsKey( animName ) && m_AnimGroups[ animName ].IsAnimPlaying( m_Animation, true );
	}
	
	public bool IsAnimInQueue(string mAnimKey, bool fadeCheck = true)
	{
		string[] anims = animationQueue.QueuedAnimNames;

		// Skipping index 0 leaves out the first entry in the queue, which is usually the one
		// playing.
		for(int i = fadeCheck ? 0 : 1; i < anims.Length; i++)
		{
			if(anims[i].Equals(mAnimKey))
				return true;
		}

		return false;
	}

	public void DebugPlaying()
	{
		foreach( KeyValuePair<string, AnimationGrouping> group in m_AnimGroups )
		{
			group.Value.DebugBagState( m_Animation, true );
		}
	}
	/// <summary>
	/// Does the animation already exist check by the animationid
	/// </summary>
	/// <param name="mId"></param>
	/// <returns></returns>
	public bool AnimationExists(string mId)
	{
		if(FindAnimation(mId) != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gets the animation clip from the animation item if the key exists in animgroups
	/// </summary>
	/// <param name="animkey"></param>
	/// <returns></returns>
	public AnimationClip FindAnimationClip( string animkey )
	{
		AnimationGrouping group = FindAnimation( animkey );

		if( group != null )
		{
			// This assumes the group has a key clip.
			return group.anim.m_Clip;
		}

		return null;
	}

	/// <summary>
	/// Clears the AnimationQueue
	/// </summary>
	public void ClearQueue()
	{
		animationQueue.ClearAnimQueue(0);
	}

	/// <summary>
	/// Stops all animations
	/// </summary>
	public void StopAllAnimations()
	{
		animationQueue.StopAllAnimations();
	}

	/// <summary>
	/// Core update loop of animation
	/// </summary>
	private void Update()
	{
		animationQueue.UpdateQueue();
	}

	#region Debugging Tools
	/// <summary>
	/// Enables the verbose debug console logging
	/// </summary>
	[ContextMenu("Toggle Debug Output")]
	public void ToggleDebugOutput()
	{
		DebugOutput = !DebugOutput;
	}
	#endregion
	#endregion
}
