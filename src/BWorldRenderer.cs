/*
 * Builds and runs the gameplay world. Start fills the prefab cache, generates the environment,
 * adds the player, fills block pools sized from the generated world, sets up the background,
 * camera, pruning and music, and then subscribes updateWorld to the player-move event. Each call
 * to updateWorld restarts a sweep that creates or shows block visuals near the player and hides
 * the rest, one column distance per frame. BGameplayLoading.isLoading stays true until the player
 * visual exists, and the tutorial waits on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Where the generation magic happens!
/// </summary>
public class BWorldRenderer : MonoBehaviour 
{
	public Transform BlockParent { get; private set; }
	public static BWorldRenderer Instance = null;
	
	private ChunkGenerator currentGenerator;

#region Prefab Count
	int count<T>(bool _mustUseBase = false) where T : Block
	{
		if (_mustUseBase)
		{
			return World.Instance.AllBlocksSet.Count(bl => bl.isBase<T>());
		}
		else
		{
			return World.Instance.AllBlocksSet.Count(bl => bl is T);
		}
	}
	#endregion
	
	void OnDestroy() 
	{
		Object.Destroy(BlockParent.gameObject);
		BlockParent = null;
		// Unsubscribing stops the input event from calling into a destroyed renderer.
		BInputManager.HandleBeforePlayerMoved -= updateWorld;
		Instance = null;
	}

	private IEnumerator Start() 
	{
		Instance = this;
		BGameplayLoading.isLoading = true;

		BlockParent = new GameObject("regularParent").transform;
		BlockParent.SetParent(transform);
		BlockParent.gameObject.AddComponent<BDisablePrinter>();

		// create a new generator, the world..
		currentGenerator = new ChunkGenerator();
		// The cache is filled and the environment generated before anything else, and both are
		// awaited, since the player and the pool sizes depend on the generated world.
		yield return StartCoroutine(PrefabCache.FillCache());
		yield return StartCoroutine(currentGenerator.CreateCurrentEnvironment(World.Instance, BDifficultyManager.Instance.CurrentDifficulty.Generation.Forks));

		World.Instance.AddPlayer();


		// make some pools..
		BreakableBlock.CrystalPool.Fill (30);
		// Each pool gets a fixed first batch now, and a coroutine adds the rest: the world count
		// minus that batch. For example, 35 crates give 20 now and 15 later.
		CrateBlock.CratePool.Fill (20);
		StartCoroutine (CrateBlock.CratePool.Fill (count<CrateBlock>(false) - 20, 10));
		TraversableBlock.TraversablePool.Fill(30);
		StartCoroutine (TraversableBlock.TraversablePool.Fill (count<TraversableBlock>(true) - 30, 10));

		yield return null;
		
		FloatingBlock.FloatingPool.Fill(10);
		StartCoroutine (FloatingBlock.FloatingPool.Fill (count<FloatingBlock>(false) - 10, 10));

		if (BDifficultyManager.Instance.CurrentDifficulty.ElevatorChance.End > 0f)
		{
			StartCoroutine (ElevatorBlock.ElevatorPool.Fill (count<ElevatorBlock>(false), 5));
			ElevatorBlock.ElevatorMidPool.Fill(15);
		}
		
		if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Spikes)
		{
			StartCoroutine (SpikeBlock.SpikePool.Fill (count<SpikeBlock>(false), 20));
		}
		
		if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Turret)
		{
			StartCoroutine (TurretBlock.TurretPool.Fill (count<TurretBlock>(false), 20));
		}

		if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Slime)
		{
			StartCoroutine (BProjectileTrainGenerator.SlimeBallPool.Fill (120, 30));
		}

		PfxPoolManager.FillPoolForCurrent();

		BreakableBlock.BreakablePool.Fill(50);
		StartCoroutine (BreakableBlock.BreakablePool.Fill (count<BreakableBlock>(true) - 50, 10));

		BBackgroundPicker bgPicker = GameObject.FindObjectOfType<BBackgroundPicker>();
		bgPicker.CreateBackgroundForEnvironment();

		BCameraCreepAndFollow.Go(Player.PlayerBlock, true);
		StartCoroutine(waitToPrune());
		PrefabCache.LoadAudio();
		// An intro percent of about zero means the song starts without its intro clip.
		float songIntroPercent = BAudioManager.GameplaySongIntroPercents[EnvironmentManager.CurrentEnvironment];
		StartCoroutine(BAudioManager.Instance.PlayMusic(PrefabCache.CurrentSong, Mathf.Approximately(songIntroPercent, 0f) ? null : PrefabCache.CurrentIntro, songIntroPercent, 1f));

		yield return null;

		GameObject player = Player.PlayerBlock.CreateVisual (false);
		player.transform.SetParent(BlockParent, true);
		BGameplayLoading.isLoading = false;

		yield return null;

		// The first visibility sweep runs before subscribing, so the world is shown without
		// waiting for a move.
		updateWorld(World.Instance[Player.PlayerBlock.x, Player.PlayerBlock.y - 1]);

		BInputManager.HandleBeforePlayerMoved += updateWorld;

		yield return new WaitForSeconds(1f);

		BAudioManager.Instance.PlayAmbience( PrefabCache.CurrentAmbience );
	}
	
	private IEnumerator waitToPrune()
	{
		yield return new WaitForSeconds( 3 );
		// Every 3 s, outside special areas and once the player is past row 10, chunks are pruned
		// against player y − 10, for example 15 when y is 25.
		if ( !World.InSpecial && Player.PlayerBlock != null &&  Player.PlayerBlock.y > 10)
			World.Instance.PruneChunks(  Player.PlayerBlock.y - 10, currentGenerator );
		StartCoroutine(waitToPrune());
	}
	
	IEnumerator hideUnSeeableBlocks ()
	{	
		Dictionary<int, Dictionary<uint, Block>> blocks = World.Instance.Blocks;
		System.Action<int> hideImpl = delX =>
		{
			int x = Player.PlayerBlock.x + delX;
			
			if (blocks.ContainsKey(x))
			{
				var values = blocks[x].Values;
				
				foreach(Block bl in values)
				{
					if (bl == Player.PlayerBlock)
						continue;

					// Blocks count as visible when they are under 6 columns and under 25 rows from
					// the player. xOkay depends only on the column, so it is the same for every
					// block in it.
					bool xOkay = Mathf.Abs(delX) < 6;
					bool yOkay = Mathf.Abs((int)(Player.PlayerBlock.y - bl.y)) < 25;
					
					if (xOkay && yOkay && bl.TransformHandle == null)
					{
						GameObject visual = bl.CreateVisual(false);
						
						if (visual)
						{
							visual.transform.parent = BlockParent;
						}
						else
						{
							continue;
						}
					}
					
					// Any block that has a visual is shown or hidden by range, so a block that
					// moves out of range keeps its visual but becomes inactive.
					if (bl.TransformHandle)
					{
						bl.SetActive(yOkay && xOkay);
					}
				}
			}
		};
		
		var sorted = blocks.Select(kv => kv.Key).OrderBy(x => x);
		// The sweep length is the distance to the farther edge column. With columns 0 to 20 and
		// the player at 5, the distances are 5 and 15, so the sweep takes 16 frames, in the order
		// 0, +1, −1, +2, −2 and so on.
		int furthestLeft = Mathf.Abs(sorted.First() - Player.PlayerBlock.x);
		int furthestRight = Mathf.Abs(sorted.Last() - Player.PlayerBlock.x);
		int furthest = Mathf.Max ( new [] {furthestLeft, furthestRight } );
		
		for (int delX = 0; delX <= furthest; ++delX)
		{
			hideImpl.Invoke(delX);
			
			if (delX > 0)
			{
				hideImpl.Invoke(-delX);
			}
			
			yield return null;
		}
	}
	
	void updateWorld(Block _target)
	{
		// The sweep is started and stopped by name, so StopCoroutine with a string can end a sweep
		// still in progress before a fresh one begins.
		StopCoroutine("hideUnSeeableBlocks");
		StartCoroutine("hideUnSeeableBlocks");
	}
}
