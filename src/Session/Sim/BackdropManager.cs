/*
 * Builds and runs the scenery behind the play board: sky, bedrock, ground and pipe quads, a hidden
 * green-screen quad, a sidewalk entity, and seeded random building and rock entities. It also owns
 * the weather, cloud, monster and firework helpers. Initialize sizes everything from the grid's
 * map bounds plus BoardManager.BACKDROP_MARGIN and subscribes to entity events. Release
 * unsubscribes and destroys it all, including the cloned quad materials. Each Update re-evaluates
 * the time-of-day color, pushes it to recoloring materials and the four quads at most once per
 * three sim seconds, then ticks the helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Components;
using Game.Entities.Config;
using Game.Services.Settings;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Systems.Events;
using Game.Util;
using UnityEngine;
using MideTra.Math;

namespace Game.Session.Sim
{
	public class BackdropManager : BaseManager
	{
		public BackdropManager()
		{
		}


		public override System.Collections.Generic.List<Type> GetManagerDependencies()
		{
			// Initialize reads Game.ctx.board.grid and creates entities through
			// Game.ctx.entityman, so those managers are listed here.
			return new System.Collections.Generic.List<Type>()
			{
				typeof(global::Game.Session.Board.BoardManager),
				typeof(global::Game.Session.Sim.SimManager),
				typeof(global::Game.Session.Entities.EntityManager),
			};
		}


		// =====================================================================
		// FIELDS
		// =====================================================================
		private const string GREEN_SCREEN_MATERIAL_PREFAB = "Green Screen Material";
		
		/// <summary>
		/// Hour-to-color keyframes filled in Initialize and sampled by UpdateBGColor with the hour
		/// of the sim day.
		/// </summary>
		private ColorMapper				_bgcolors		= new ColorMapper();
		private UnityEngine.Color		_bgcolor		= UnityEngine.Color.white;		// NOT SAVED -- RECOMPUTABLE
		
		/// <summary>
		/// Each of the four quads gets its own cloned material in MakeBGPiece, and Release destroys
		/// that material explicitly.
		/// </summary>
		private UnityEngine.GameObject	_sky;											// NOT SAVED -- Backdrop pieces
		private UnityEngine.GameObject	_ground;
		private UnityEngine.GameObject	_bedrock;
		private UnityEngine.GameObject	_pipe;
		/// <summary>
		/// Created inactive and only sized and positioned when ShowGreenScreen(true) activates it.
		/// </summary>
		private UnityEngine.GameObject	_greenscreen;
		private UnityEngine.GameObject	_buildingContainer;								// NOT SAVED -- god containers for organization
		private UnityEngine.GameObject	_rockContainer;
		private Entity					_sidewalk;
		private List<Entity>			_buildingPieces;
		private List<Entity>			_rockPieces;
		/// <summary>
		/// Seeded from the scenario seed, so a given seed always yields the same city. Buildings
		/// draw from this stream first and then the three rock passes, so reordering those calls
		/// changes the layout.
		/// </summary>
		private IRandom					cityRng;

		private WeatherTracker			_weather		= new WeatherTracker();
		private CloudGate				_clouds			= new CloudGate();
		private MonsterTracker			_monsters		= new MonsterTracker();
		private Fireworks				_fireworks		= new Fireworks();

		/// <summary>
		/// Update recolors once elapsed sim seconds exceed this value by more than 3.
		/// OnEntityCreateDestroy sets it to 0 to force a refresh on the next Update.
		/// </summary>
		private float					_lastColorUpdateTimeSimSeconds;  // used for window focus stuff to update the background color without needing to repaint map constantly



		// =====================================================================
		// INIT
		// =====================================================================

		/// <summary>Create Sky, bg, other stuff.</summary>
		public override void Initialize(SessionContext ctx)
		{
			// The base manager is initialized before any backdrop pieces are built.
			base.Initialize(ctx);
			
			cityRng = new Xorshift();
			// The scenario seed is XORed with a fixed mask before seeding this generator.
			cityRng.Init((uint) Game.ctx.scenario.rngseed ^ 0xf0f0f0f0);

			GridPos margin = BoardManager.BACKDROP_MARGIN;
			Grid g = Game.ctx.board.grid;

			// Backdrop width needs to be same as overall grid's pixelSizeX for clouds to work right
			float wcells = g.mapwidth + margin.x * 2;
			// The sky quad spans from world y 0 up to the top margin. With maptop 20 and margin.y
			// 5, htop is 25 cells, so the rect is centred at 12.5 cells and is 25 cells tall.
			float htop = g.maptop + margin.y;
			float mw = wcells * Grid.CELLSIZE.x;
			Rect skyRect = new Rect(0, htop / 2 * Grid.CELLSIZE.y,  mw,  htop * Grid.CELLSIZE.y);
			_sky = MakeBGPiece("BG Sky", skyRect, null, global::Game.Entities.Config.AnimationLayer.BackdropFar);

			// The bedrock spans downward from y 0. With mapbottom -10 and margin.y 5, hbot is 15
			// cells, centred at -7.5 cells.
			float hbot = -g.mapbottom + margin.y;
			Rect bedrockRect = new Rect(0, -hbot / 2 * Grid.CELLSIZE.y, mw, hbot * Grid.CELLSIZE.y);
			// A texw of 100 tiles the texture once per 100 world units across the width. The sky
			// passes null, so its texture is stretched instead.
			_bedrock = MakeBGPiece("BG Bedrock", bedrockRect, 100, global::Game.Entities.Config.AnimationLayer.BackdropBedrock);
			
			float gh = 450; // this is the height of the texture
			// The ground is 450 world units tall, centred at -225, so it covers y 0 down to -450.
			Rect groundRect = new Rect(0, -gh / 2, mw, gh);
			_ground = MakeBGPiece("BG Ground", groundRect, 100, global::Game.Entities.Config.AnimationLayer.BackdropGround);
			
			float ph = 100f;            //make the 'pipe' background a set size as it doesn't need to be same as the map
			Rect pipeRect = new Rect(0, -ph / 2, mw, ph);
			_pipe = MakeBGPiece("BG Pipe", pipeRect, 100, global::Game.Entities.Config.AnimationLayer.BackdropPipe);
			
			_greenscreen = MakeGreenScreen(false);

			// The height and offset are in world units divided by CELLSIZE.y, because
			// MakeBackdropEntity multiplies them back. The sidewalk ends up 13 units tall and
			// shifted 4.5 units down.
			_sidewalk = MakeBackdropEntity("backdrop-sidewalk", wcells, 13f / Grid.CELLSIZE.y, -4.5f / Grid.CELLSIZE.y);
			
			_buildingContainer = new GameObject();
			_buildingContainer.name = "bg buildings";
			_buildingPieces = new List<Entity>();
			
			_rockContainer = new GameObject();
			_rockContainer.name = "rocks";
			_rockPieces = new List<Entity>();
			
			// On the lowest quality no buildings or rocks are made. The containers and lists above
			// still exist, so Release works the same either way.
			if (!Game.serv.camera.IsQualityLowest)
			{
				GenerateBuildings();
				
				// Each pass places one rock every xstep columns, jittered by xrange and placed at
				// a random height drawn from yrange.
				GenerateRocks("backdrop-ground-rock", 		new RandomRangeF(-2, 2), new RandomRangeF(-1, -2.3f, 2), 2);
				GenerateRocks("backdrop-ground-bedrock-small",  new RandomRangeF(-1, 1), new RandomRangeF(-3, -5), 3);
				GenerateRocks("backdrop-ground-bedrock", 	new RandomRangeF(-1, 1), new RandomRangeF(-4, -6), 3);
			}

			// center the camera and zoom to default
			Game.serv.camera.ResetCameraPositionAndZoom();
			
			// background color!
			System.Collections.Generic.List<float>	listf = new System.Collections.Generic.List<float>	{0f,           4f,         7f,          10f,           16f,      20f,            24f      };
			// Both lists must have the same length (7 here). Hours 0 and 24 share a color, so the
			// cycle wraps at midnight without a jump.
			System.Collections.Generic.List<string> lists = new System.Collections.Generic.List<string>{"4e5678", "4e5678","fadfc7","ffffff", "ffffff", "cea37c", "4e5678"     };
			_bgcolors.InitFromHexStrings (listf,lists);

			// Update the weather after backdrop is stable
			float topofmap = (g.maptop + margin.y) * Grid.CELLSIZE.y;
			// The weather width adds margin.x once, whereas the quad width mw adds it on both
			// sides.
			float w = (g.mapwidth + margin.x) * Grid.CELLSIZE.x;
			_weather.Initialize(new Vector3(0, topofmap, 150f), w);
			
			// cloud and rain
			_clouds.Initialize();

			// monsters
			_monsters.Initialize();

			// firworks
			_fireworks.Initialize();

			// Sets _bgcolor right away. Materials and quads are only tinted later, by Update's
			// three-second check.
			UpdateBGColor ();

			// Player create and destroy events and construction finishes can change floor
			// recoloring; OnEntityCreateDestroy handles all three.
			Game.ctx.events.AddListener(GameEventType.EntityAfterCreatedByPlayer, OnEntityCreateDestroy);
			Game.ctx.events.AddListener(GameEventType.EntityBeforeDestroyedByPlayer, OnEntityCreateDestroy);
			Game.ctx.events.AddListener(GameEventType.EntityConstructionFinish, OnEntityCreateDestroy);
		}
			
		/// <summary>Release any resources.</summary>
		public override void Release() {
			// These must match the Initialize registrations, using the same handler, or the
			// listeners would outlive the manager.
			Game.ctx.events.RemoveListener(GameEventType.EntityAfterCreatedByPlayer, 	OnEntityCreateDestroy);
			Game.ctx.events.RemoveListener(GameEventType.EntityBeforeDestroyedByPlayer, OnEntityCreateDestroy);
			Game.ctx.events.RemoveListener(GameEventType.EntityConstructionFinish, 		OnEntityCreateDestroy);

			// The helpers are released before the entities and objects they may sit among.
			_fireworks.Release ();

			// release monsters and minigame
			_monsters.Release ();

			// Clean up cloud and rain
			_clouds.Release();
			
			// Clean up rain noise
			_weather.Release();
			
			// first, away with the rocks i tells ya
			for (int i = 0; i < _buildingPieces.Count; i++) {
				// RemoveEntity always returns null, which clears each slot as it goes.
				_buildingPieces[i] = RemoveEntity(_buildingPieces[i]);
			}
			for (int i = 0; i < _rockPieces.Count; i++) {
				_rockPieces[i] = RemoveEntity(_rockPieces[i]);
			}
			
			// Nulling the lists means Release runs once per Initialize; a second call would fail
			// on _buildingPieces.Count.
			_buildingPieces = _rockPieces = null;
			
			_sidewalk = RemoveEntity(_sidewalk);
			UnityEngine.Object.Destroy(_buildingContainer);
			UnityEngine.Object.Destroy(_rockContainer);
			UnityEngine.Object.Destroy(_greenscreen);
			_buildingContainer = _rockContainer = _greenscreen = null;
			
			// zamm goes the pipes
			UnityEngine.Object.Destroy(_pipe.GetComponent<Renderer>().sharedMaterial);
			UnityEngine.Object.Destroy(_ground.GetComponent<Renderer>().sharedMaterial);
			UnityEngine.Object.Destroy(_bedrock.GetComponent<Renderer>().sharedMaterial);
			UnityEngine.Object.Destroy(_sky.GetComponent<Renderer>().sharedMaterial);
			UnityEngine.Object.Destroy(_pipe);
			UnityEngine.Object.Destroy(_ground);	
			UnityEngine.Object.Destroy(_bedrock);
			UnityEngine.Object.Destroy(_sky);
			_pipe = _ground = _bedrock = _sky = null;

			// Base release comes last, after everything this manager created is gone.
			base.Release ();
		}


		// ---------------------------------------------------------------------
		// Weather
		// ---------------------------------------------------------------------
		public WeatherTracker rain { get { return _weather; } }


		public MonsterTracker monsters { get { return _monsters; } }
		
		public Fireworks fireworks     { get { return _fireworks; } }

		
		// =====================================================================
		// Backdrop drawing methods
		// =====================================================================
		
		/// <summary>Create a standard bg piece from the resource and initialize some common params.</summary>
		private GameObject MakeBGPiece(string prefab, Rect rect, float? texw, global::Game.Entities.Config.AnimationLayer layer)
		{
			// The prefab is loaded by resource name, and its lowercased name is reused as the
			// object name.
			UnityEngine.Object bgpiecefab = Resources.Load(prefab);
			GameObject go = UnityEngine.Object.Instantiate(bgpiecefab) as GameObject;
			Renderer rend = go.GetComponent<Renderer>();
			// clone the material before we change it
			rend.sharedMaterial = new Material(rend.sharedMaterial);
			
			// The z position comes from the animation layer, which orders the quads in depth.
			float depth = global::Game.Entities.Config.AnimationEntry.FindDepth(layer);
			
			go.transform.localScale = new Vector3(rect.width, rect.height, 1f);
			go.transform.localPosition = new Vector3(rect.x, rect.y, depth);
			
			if (texw != null) {
				Material mat = rend.sharedMaterial;
				// Horizontal tiling is the width divided by texw. A width of 3000 with texw 100
				// gives a scale of 30 repeats.
				mat.mainTextureScale = new Vector2(rect.width/(float)texw, 1);
			}
			
			go.name = prefab.ToLowerInvariant();
			
			return go;
		}
		
		/// <summary>Create an entity in the backdrop layer with a WorldPos position.</summary>
		private Entity MakeBackdropEntity(string template, float cellw, float cellh, float celldy)
		{
			Entity ent = Game.ctx.entityman.CreateByName(template);
			// cellw and cellh are in cells and are converted to world units here.
			ent.components.sprite.SetScale(cellw * Grid.CELLSIZE.x, cellh * Grid.CELLSIZE.y);
			ent.components.sprite.MoveAnimation(new WorldPos(0, celldy * Grid.CELLSIZE.y));
			ent.components.sprite.SetRecoloring (true);
			return ent;
		}

		private Entity MakeRock(string template, GridPosF pos)
		{
			Entity ent = Game.ctx.entityman.CreateByName(template);
			ent.components.sprite.MoveAnimation(pos.ToWorldPos());
			ent.components.sprite.SetRecoloring (true);
			// Passing true keeps the rock's world position when it is parented to the container.
			ent.go.transform.SetParent(_rockContainer.transform, true);
			_rockPieces.Add(ent);
			
			return ent;
		}
		
		private Entity MakeBuildingPieceEntity(string template, GridPos pos, float depth)
		{
			Entity ent = Game.ctx.entityman.CreateByName(template);
			ent.go.transform.SetParent(_buildingContainer.transform, true);
			// The grid position sets x and y, while the explicit depth overrides the sprite's
			// layer z so buildings stack front to back.
			ent.components.sprite.MoveAnimation(Game.ctx.board.grid.GridPosToWorldPos(pos));
			ent.components.sprite.ForceBackdropPieceDepth(depth);
			ent.components.sprite.SetRecoloring (true);
			_buildingPieces.Add (ent);
			return ent;
		}
		
		/// <summary>Utility to remove a backdrop entity.</summary>
		private Entity RemoveEntity(Entity e)
		{
			// A null entity is logged and skipped instead of passed to DestroyEntity.
			if (e != null) Game.ctx.entityman.DestroyEntity(e);
			else Logger.Error("Missing backdrop!");
			
			return null;
		}
		
		public static void ResizeGameObjectToMatchRect(UnityEngine.GameObject go, Rect rect)
		{
			//  game object origin is placed at its center, so we recenter to match our rectangle
			UnityEngine.Vector2 recenter = new UnityEngine.Vector2(0, rect.yMin + rect.yMax)/2.0f;
			go.transform.localScale = new UnityEngine.Vector3(rect.width, rect.height, 1f);
			go.transform.localPosition = new UnityEngine.Vector3(recenter.x, recenter.y, go.transform.localPosition.z);
		}


		// ---------------------------------------------------------------------
		// Building
		// ---------------------------------------------------------------------
		
		private void ConstructBuilding(List<BuildingDefinition> buildingTemplates, int xPos, int repeatFloors, float depth) {
			// One template is picked per building so every floor and the roof match.
			int templatePos = RandomExtensions.Generate(cityRng, 0, buildingTemplates.Count);
			
			MakeBuildingPieceEntity(buildingTemplates[templatePos].groundfloor, new GridPos(xPos, 0), depth);
			MakeBuildingPieceEntity(buildingTemplates[templatePos].secondfloor, new GridPos(xPos, 1), depth);
			// The ground floor sits on row 0, the second floor on row 1, repeats on rows 2 to
			// repeatFloors+1, and the roof on repeatFloors+2. With repeatFloors 3, that is rows 0
			// to 5 and six pieces.
			for (int i=2; i<repeatFloors+2; i++) {
				MakeBuildingPieceEntity(buildingTemplates[templatePos].repeatfloor, new GridPos(xPos, i), depth);
			}
			MakeBuildingPieceEntity(buildingTemplates[templatePos].roof, new GridPos(xPos, repeatFloors+2), depth);
		}
		
		public void GenerateBuildings() {
			BuildingsDefinition buildings = Game.serv.globals.settings.world.buildings;
			List<BuildingDefinition> buildingTemplates = Game.serv.globals.settings.world.buildings.templates.Where(def => def.backdrop == Game.ctx.scenario.backdrop).ToList();

			// Buildings extend one building width past each side of the map.
			int leftedge = Game.ctx.board.grid.mapleft - buildings.buildingwidth;
			int rightedge = Game.ctx.board.grid.mapright + buildings.buildingwidth;
			
			// Two bounding buildings with three repeat floors each sit at a fixed depth. The right
			// one starts buildingwidth-1 columns left of rightedge.
			ConstructBuilding(buildingTemplates, leftedge, 3, buildings.boundingbuildingdepth);
			ConstructBuilding(buildingTemplates, rightedge-buildings.buildingwidth+1, 3, buildings.boundingbuildingdepth);
			
			RandomRange xstepR = new RandomRange(5, 8);
			int xPos = leftedge;
			// do-while guarantees at least one random building even if leftedge already exceeds
			// rightedge.
			do {
				int depth = (int)RandomExtensions.Generate(cityRng, buildings.mindepth, buildings.maxdepth);
				// Deeper buildings get a higher minimum height. With mindepth 10, depthperheight 5
				// and depth 20, minHeightForDepth is 2, so repeat floors are drawn from 3 to
				// 2+heightvariation.
				int minHeightForDepth = (int)((depth-buildings.mindepth) / buildings.depthperheight);
				ConstructBuilding(buildingTemplates, xPos, RandomExtensions.Generate(cityRng, minHeightForDepth+1, minHeightForDepth+buildings.heightvariation), depth);
				
				// Advances 5 to 8 columns per building, so neighbours overlap or leave gaps
				// depending on the width.
				xPos += RandomExtensions.Generate(cityRng, xstepR);
			} while (xPos <= rightedge);
		}

		
		// ---------------------------------------------------------------------
		// Rock
		// ---------------------------------------------------------------------
		
		private void GenerateRocks(string template, RandomRangeF xrange, RandomRangeF yrange, int xstep)
		{
			// Rocks cover the map plus the horizontal margin on each side.
			int margin = BoardManager.BACKDROP_MARGIN.x;
			Grid grid = Game.ctx.board.grid;

			int xstart = grid.mapleft - margin;
			int xend = grid.mapright + margin;
			// From -30 up to but not including 30 with xstep 2, this makes 30 rocks.
			for (int step = xstart; step < xend; step += xstep)
			{
				float thisstepx = step + RandomExtensions.Generate(cityRng, xrange);
				float thisstepy = RandomExtensions.Generate(cityRng, yrange);
				MakeRock(template, new GridPosF(thisstepx, thisstepy));
			}
		}

		
		// ---------------------------------------------------------------------
		// Green screen
		// ---------------------------------------------------------------------
		
		private GameObject MakeGreenScreen(bool active)
		{
			GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
			
			// The collider is removed so the quad takes no part in physics or raycasts.
			UnityEngine.Object.Destroy (go.GetComponent<Collider> ());
			Renderer rend = go.GetComponent<Renderer>();
			
			SpriteComponent.CleanUpRendererComponent (rend);
			// The green screen uses a loaded material, not a clone made by MakeBGPiece.
			rend.material = Resources.Load (GREEN_SCREEN_MATERIAL_PREFAB) as Material;
			
			go.name = "Green Screen";
			go.SetActive(active);
			
			return go;
		}
		
		public void ColorizeGreenScreen(UnityEngine.Color c)
		{
			// Renderer.material gives this object its own material instance, so the tint stays
			// local.
			_greenscreen.GetComponent<UnityEngine.Renderer>().material.color = c;
		}
		
		public void ShowGreenScreen(bool show)
		{
			// Returning early when the state is unchanged means the resize below runs only on a
			// hidden-to-shown change.
			if (show == _greenscreen.activeSelf)
			{
				return;
			}
			
			_greenscreen.SetActive(show);
			if (show ) 
			{
				// game object origin is placed at its center, so we re-center to match our rectangle
				Rect bds = BoardManager.GenerateBackdropBounds();
				ResizeGameObjectToMatchRect(_greenscreen, bds);
				
				// Put it behind pipes
				Vector3 t1 = _greenscreen.transform.position;
				// z is set after resizing because ResizeGameObjectToMatchRect keeps the old z. It
				// is one unit less than the pipe layer depth.
				t1.z = global::Game.Entities.Config.AnimationEntry.FindDepth(global::Game.Entities.Config.AnimationLayer.BackdropPipe) - 1.0f;
				_greenscreen.transform.position = t1;
			}
		}


		private void OnEntityCreateDestroy(GameEvent gev)
		{
			// The event's id may no longer resolve to an entity, in which case the event is
			// ignored.
			Entity e = Game.ctx.entityman.Find(gev.eid);
			if (e == null)
			{
				return;
			}

			// Floor entities update their cell's wall sprite now. Placements with floor-type
			// overrides instead force a full recolor on the next Update.
			if (e.config.floor != null)
			{
				// Change floor colors.
				GridCell cell = Game.ctx.board.grid.FindGridCellOrNull(e);
				if (cell != null)
				{
					UpdateFloorSpriteColor(cell);
				}
			}
			else if (e.config.placement != null && e.config.placement.hasFloorTypeOverrides)
			{
				// Change placement colors. Clear the timer so it loops next tick
				// and refreshes color.
				_lastColorUpdateTimeSimSeconds = 0;
			}
		}

		
		// =====================================================================
		// BG Color
		// =====================================================================
		void UpdateBGColor ()
		{
			// Calculate the time of day using the date but no time of day precision...
			float timeofday = (Game.ctx.clock.elapsedCalDays * 24f) % 24f;
			
			// get dynamic map color for the time of day
			_bgcolor = _bgcolors.Eval(timeofday);
		}


		/// <summary>Update. There isn't a whole lot to do in here for the backdrop. Update the background color for the time of day and call weather update.</summary>
		public override void Update()
		{
			// Base update runs before any backdrop work.
			base.Update();

			UpdateBGColor ();
			
			// update bg color every 3 seconds... this is for when we background the game and want to see the colors update again
			float last = Game.ctx.clock.elapsedSimSeconds - _lastColorUpdateTimeSimSeconds;
			// The heavier recolor is throttled. If the last update was at 10 s, it next runs once
			// elapsed sim time passes 13 s.
			if (last > 3f)
			{
				_lastColorUpdateTimeSimSeconds = Game.ctx.clock.elapsedSimSeconds;
				
				// Update all recoloring sprites
				Game.ctx.materials.SetRecoloringMaterials(_bgcolor);
				
				// recolor pipe, bg, bedrock and sky too 
				HelpColorizeRawGameObject(_pipe, _bgcolor);
				// Each quad owns a cloned material, so setting its color tints only that quad.
				HelpColorizeRawGameObject(_ground, _bgcolor);
				HelpColorizeRawGameObject(_bedrock, _bgcolor);
				HelpColorizeRawGameObject(_sky, _bgcolor);
			}

			// Let WeatherTracker interpolate its time.
			_weather.Update();
			// The helpers tick every frame, independent of the three-second recolor.
			_clouds.Update();
			_monsters.Update();
			_fireworks.Update ();
		}

		public void UpdateFloorSpriteColor(GridCell cell)
		{
			// The cell's wallId is looked up, and only entities with a floor component get their
			// recoloring toggled to match the cell.
			Entity e = Game.ctx.entityman.Find(cell.wallId);
			if (e != null && e.components.floor != null)
			{
				e.components.sprite.SetRecoloring(cell.isRecolorizable);
			}
		}
		
		private void HelpColorizeRawGameObject(UnityEngine.GameObject go, UnityEngine.Color c) {
			// This writes "_Color" on the cloned shared material and does not create another
			// instance.
			go.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", c);
		}
	}
}
