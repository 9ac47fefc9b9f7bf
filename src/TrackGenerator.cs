using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Builds a level's track from its blocks (PathComponent prefabs). InitLevel lays the starting
/// blocks from the generator's own position; each SpawnNextElement then joins one more block to
/// the end, picked among the blocks of the wanted environment, and may delete the oldest one. Once
/// an end block is asked for, it comes as soon as the requested blocks have been laid, and the
/// track is finished: EndCallBack is raised.
/// </summary>
public class TrackGenerator : ManagerSingleton<TrackGenerator>
{
	public delegate void EndDelegate();

	/// <summary>
	/// Raised when the end block has been laid: nothing more will be spawned.
	/// </summary>
	public event EndDelegate EndCallBack;

	/// <summary>
	/// The level's zones in the order they are run, as zone ids counted from 1.
	/// </summary>
	public List<int> EnvironnementIndexes = new List<int>();

	/// <summary>
	/// The first block of a level (InitLevel picks one by index), the blocks laid after it and the
	/// blocks that end a level.
	/// </summary>
	public List<PathComponent> StartPathComponentPrefabs = new List<PathComponent>();
	public List<PathComponent> PathComponentPrefabs = new List<PathComponent>();
	public List<PathComponent> EndPathComponentPrefabs = new List<PathComponent>();

	/// <summary>
	/// How many blocks InitLevel lays, the start block included.
	/// </summary>
	public int NumberOfStartingBlocks = 3;

	/// <summary>
	/// True when the block prefabs come with the generator from Resources.
	/// </summary>
	public bool IsLoadedFromResources;

	private List<PathComponent> mto_PathElementsObjects = new List<PathComponent>();
	private int mi_WantedEnvironment = ~0;
	private bool mb_HasSpawnStartingBlocks;
	private bool mb_EndRequested;
	private PathComponent mo_EndAfterBlock;
	private int mi_BlocksBeforeEnd;
	private bool mb_Finished;

	/// <summary>
	/// The blocks on the track, oldest first.
	/// </summary>
	public List<PathComponent> PathElementsObjects
	{
		get { return mto_PathElementsObjects; }
	}

	/// <summary>
	/// The environments new blocks are picked from: a bit mask, bit n for zone id n + 1.
	/// </summary>
	public int WantedEnvironment
	{
		get { return mi_WantedEnvironment; }
		set { mi_WantedEnvironment = value; }
	}

	/// <summary>
	/// True once InitLevel has laid the starting blocks.
	/// </summary>
	public bool HasSpawnStartingBlocks
	{
		get { return mb_HasSpawnStartingBlocks; }
	}

	/// <summary>
	/// True once the end block has been laid.
	/// </summary>
	public bool IsFinished()
	{
		return mb_Finished;
	}

	/// <summary>
	/// Checks the level's block lists, one list a frame, dropping missing entries; then, when
	/// ab_InitLevel is set, lays the first zone's starting blocks.
	/// </summary>
	public IEnumerator PreloadLevel( bool ab_InitLevel )
	{
		List<PathComponent>[] lists = new List<PathComponent>[] { StartPathComponentPrefabs, PathComponentPrefabs, EndPathComponentPrefabs };
		foreach ( List<PathComponent> list in lists )
		{
			int missing = list.RemoveAll( p => p == null );
			if ( missing > 0 )
			{
				Debug.LogWarning( string.Format( "TrackGenerator {0} - {1} missing block(s) dropped\n", name, missing ) );
			}
			yield return null;
		}

		DebugTools.Assert( PathComponentPrefabs.Count > 0 || StartPathComponentPrefabs.Count > 0, string.Format( "TrackGenerator {0} has no blocks\n", name ) );

		if ( ab_InitLevel && EnvironnementIndexes.Count > 0 )
		{
			InitLevel( EnvironnementIndexes[0], 0 );
		}
	}

	/// <summary>
	/// Clears the track and lays it again for the zone (id counted from 1): the zone's start block of
	/// the given index, then blocks of that zone up to NumberOfStartingBlocks.
	/// </summary>
	public void InitLevel( int ai_Environment, int ai_StartBlockIndex )
	{
		ClearTrack();

		mi_WantedEnvironment = ai_Environment > 0 ? 1 << ( ai_Environment - 1 ) : ~0;

		List<PathComponent> startBlocks = StartPathComponentPrefabs.FindAll( p => ( p.EnvironmentMask & mi_WantedEnvironment ) != 0 );
		if ( startBlocks.Count == 0 )
		{
			startBlocks = StartPathComponentPrefabs;
		}
		if ( startBlocks.Count > 0 )
		{
			int index = Mathf.Clamp( ai_StartBlockIndex, 0, startBlocks.Count - 1 );
			AddBlock( new NextBlockInfo( startBlocks[index], Vector3.zero ) );
		}

		while ( mto_PathElementsObjects.Count < NumberOfStartingBlocks && PathComponentPrefabs.Count > 0 )
		{
			AddBlock( new NextBlockInfo( PickBlock( PathComponentPrefabs ), Vector3.zero ) );
		}

		mb_HasSpawnStartingBlocks = true;
	}

	/// <summary>
	/// Asks for the end block: it is laid once ai_BlocksBeforeEnd blocks follow ao_AfterBlock (at
	/// once when ao_AfterBlock is the last block and the count is 0).
	/// </summary>
	public void AddEndLevelAsSoonAsPossible( PathComponent ao_AfterBlock, int ai_BlocksBeforeEnd )
	{
		mb_EndRequested = true;
		mo_EndAfterBlock = ao_AfterBlock;
		mi_BlocksBeforeEnd = ai_BlocksBeforeEnd;
	}

	/// <summary>
	/// Lays the next block (the end block when it is due) and returns it; with ab_DeleteFirst the
	/// oldest block is deleted. Returns null once the track is finished.
	/// </summary>
	public PathComponent SpawnNextElement( bool ab_DeleteFirst )
	{
		if ( mb_Finished )
		{
			return null;
		}

		bool spawnEnd = mb_EndRequested && BlocksAfterEndRequest() >= mi_BlocksBeforeEnd;
		List<PathComponent> candidates = spawnEnd && EndPathComponentPrefabs.Count > 0 ? EndPathComponentPrefabs : PathComponentPrefabs;
		if ( candidates.Count == 0 )
		{
			candidates = StartPathComponentPrefabs;
		}

		PathComponent block = AddBlock( new NextBlockInfo( PickBlock( candidates ), Vector3.zero ) );

		if ( ab_DeleteFirst && mto_PathElementsObjects.Count > 1 )
		{
			PathComponent first = mto_PathElementsObjects[0];
			mto_PathElementsObjects.RemoveAt( 0 );
			mto_PathElementsObjects[0].PreviousPathComponent = null;
			Destroy( first.gameObject );
		}

		if ( spawnEnd )
		{
			mb_Finished = true;
			if ( EndCallBack != null )
			{
				EndCallBack();
			}
		}

		return block;
	}

	private int BlocksAfterEndRequest()
	{
		int index = mto_PathElementsObjects.IndexOf( mo_EndAfterBlock );
		// A block already deleted lies behind every block on the track.
		return index < 0 ? mto_PathElementsObjects.Count : mto_PathElementsObjects.Count - 1 - index;
	}

	/// <summary>
	/// A random block among those of the wanted environment, or among all when none matches.
	/// </summary>
	private PathComponent PickBlock( List<PathComponent> ao_Candidates )
	{
		List<PathComponent> matching = ao_Candidates.FindAll( p => ( p.EnvironmentMask & mi_WantedEnvironment ) != 0 );
		return Tools.GetRandomElementFromList( matching.Count > 0 ? matching : ao_Candidates );
	}

	private PathComponent AddBlock( NextBlockInfo ao_Info )
	{
		PathComponent previous = mto_PathElementsObjects.Count > 0 ? mto_PathElementsObjects[mto_PathElementsObjects.Count - 1] : null;

		PathComponent block = Instantiate( ao_Info.Prefab ) as PathComponent;
		block.transform.parent = transform;
		block.AttachAfter( previous, transform.position, transform.rotation, ao_Info.LocalRotationEulerAngles );

		if ( previous != null )
		{
			previous.NextPathComponent = block;
			block.PreviousPathComponent = previous;
		}
		mto_PathElementsObjects.Add( block );

		block.ReinitSpawnables();
		return block;
	}

	private void ClearTrack()
	{
		foreach ( PathComponent block in mto_PathElementsObjects )
		{
			if ( block != null )
			{
				Destroy( block.gameObject );
			}
		}
		mto_PathElementsObjects.Clear();
		mb_HasSpawnStartingBlocks = false;
		mb_EndRequested = false;
		mo_EndAfterBlock = null;
		mb_Finished = false;
	}
}
