/*
 * Draws an entity as Unity quad meshes, either one animated sprite on its own renderer or a set of
 * child quads built from a named layout, plus optional border quads. Animation states come from a
 * shared pool: the two for the main sprite are taken in OnAfterCreated and returned in
 * OnBeforeDestroyed, and each child piece takes its own in LayoutSubsprite.Initialize and returns
 * it when removed. Position, scale and frame depend on one another: PickNewSprite sets scale and
 * position, SetScale re-positions and rewrites UVs, and Update advances frames by simulation time
 * each tick. Shader inputs travel in per-vertex mesh channels, with colors carrying tint or
 * palette indices and tangents carrying max alpha, highlight and grime alpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Config;
using Game.Session;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Components;
using Game.Session.Assets;
using Game.Session.Board;
using Game.Session.Sim;
using Game.Services.Settings;
using Game.Util;
using UnityEngine;
using UnityEngine.Rendering;
using AnimationState = Game.Session.Assets.AnimationState;

namespace Game.Components {

	public class SpriteComponent : BaseComponent {

		public static readonly string DEFAULT_ANIMATION = "default";
		public static readonly LayoutType DEFAULT_LAYOUT = LayoutType.Open;

		/// <summary>
		/// Divisors for the depth wobble: an id is taken modulo these and mapped into [0, 1) before
		/// scaling by WOBBLE_RANGE.
		/// </summary>
		private const int MAXID_ENTITIES = 10000;
		private const int MAXID_WALLS = 1000;
		private const float WOBBLE_RANGE = 0.5f;
		/// <summary>
		/// Exactly 1/512, half of the 1/256 step used in SetColorPaletteIndices, so each channel
		/// lands midway between two index steps.
		/// </summary>
		private const float HALF_PIXEL = 0.001953125f;

		private static readonly string BORDERPREFAB = "Unit Border";
		/// <summary>
		/// Static scratch buffers shared by every instance; their contents are only meaningful
		/// until the next call that refills them.
		/// </summary>
		private static Vector2[] tmp_uvs = new Vector2[4];
		/// <summary>
		/// Written to the mesh in place of real UVs when a state is invalid.
		/// </summary>
		private static readonly Vector2[] tmp_nouvs = new Vector2[0];
		private static Vector4[] tmp_tangents = new Vector4[4];
		private static Vector4[] tmp_grime_tangents = new Vector4[4];

		/// <summary>
		/// The top of this stack is the layout type whose pieces are shown.
		/// </summary>
		private LayoutStack _layouts = new LayoutStack();
		private List<LayoutSubsprite> _layoutPieces = new List<LayoutSubsprite>(8);
		private List<LayoutSubsprite> _borderPieces = new List<LayoutSubsprite>(4);

		/// <summary>
		/// While the flag is set, MoveAnimation takes its depth from this layer instead of from the
		/// current animation entry.
		/// </summary>
		private AnimationLayer		_layerOverride;
		private bool				_hasLayerOverride;

		/// <summary>
		/// Entity position without the animation offset; kept so every change of scale, sprite or
		/// layer can re-run MoveAnimation from it.
		/// </summary>
		private Vector2		_rawpos = Vector3.zero;
		private Vector3		_scale = new Vector3(1f, 1f, 1f);
		private float		_shadermaxalpha = 1f;
		/// <summary>
		/// Simulation seconds left before another random entry is picked; Infinity for entries that
		/// play forever.
		/// </summary>
		private float		_secondsToNextRandomSprite = 0f;

		private bool		_hasanimations;
		private bool		_hasanimatedlayouts;
		private string		_animname;
		private AnimationState	_currsprite;
		private AnimationState	_currmask;

		private string		_layoutOverride;
		private bool		_recoloring;
		private float		_shaderhighlight = 0f;
		private float		_grimealpha = 0f;

		private VisibilityStack vis = new VisibilityStack();

		/// <summary>
		/// Four entries per buffer, the same count as the UVs UpdateUVs writes; per instance,
		/// unlike the static scratch arrays.
		/// </summary>
		private UnityEngine.Color[] tmp_colors = new UnityEngine.Color[] {	UnityEngine.Color.black,
																			UnityEngine.Color.black,
																			UnityEngine.Color.black,
																			UnityEngine.Color.black	};
		/// <summary>
		/// Given to emissive layout pieces by SetColor when checkEmissive is set, so they stay
		/// untinted.
		/// </summary>
		private UnityEngine.Color[] tmp_emissive = new UnityEngine.Color[] {UnityEngine.Color.white,
																			UnityEngine.Color.white,
																			UnityEngine.Color.white,
																			UnityEngine.Color.white	};

		public SpriteComponent() {
		}

		/* Layer override methods */

		public void SetLayerOverride(AnimationLayer layer) {
			_layerOverride = layer;
			_hasLayerOverride = true;
			// Re-run so the transform's z picks up the override depth at once.
			this.MoveAnimation(_rawpos);
		}

		public void ClearLayerOverride() {
			_hasLayerOverride = false;
			// Re-run so z returns to the current entry's own layer depth.
			this.MoveAnimation(_rawpos);
		}

		/* Base life cycle methods */	

		public SpriteConfig config {
			get { return _baseConfig as SpriteConfig; }
		}

		public static void CleanUpRendererComponent(Renderer renderer) {
			// We don't use any lighting or shadows so we can disable these settings for perf gains
			renderer.shadowCastingMode = ShadowCastingMode.Off;
			renderer.receiveShadows = false;
			renderer.lightProbeUsage = LightProbeUsage.Off;
			renderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
		}

		/// <summary>
		/// The states must exist before SetAnimation, because PickNewSprite writes into them;
		/// ClearColor and ClearHighlight then write the first vertex colors and tangents.
		/// </summary>
		public override void OnAfterCreated(Entity entity, BaseConfig baseConfig) {
			base.OnAfterCreated(entity, baseConfig);
		
			var mf = GetComponent<MeshFilter>();
			var r = GetComponent<Renderer>();

			CleanUpRendererComponent(r);

			_hasanimations = this.config.hasanimations;

			/* Set up current active animation state texs via sprite */
			_currsprite = Game.ctx.materials.animStates.Allocate();
			// Sprite and mask share one renderer and mesh filter: the sprite feeds the mesh's uv
			// channel and the mask its uv2 channel.
			_currsprite.SetCaches(r, mf);
			_currmask = Game.ctx.materials.animStates.Allocate();
			_currmask.SetCaches(r, mf);
			if (this.config.hasanimations) {
				this.SetAnimation(DEFAULT_ANIMATION, true);
			}

			if (this.config.haslayouts) {
				// With layouts the child pieces do the drawing, so the main renderer is switched
				// off.
				r.enabled = false;
				this.ActivateLayout(DEFAULT_LAYOUT);
			}

			this.ClearColor();
			this.ClearHighlight();
		}

		public override void OnBeforeDestroyed() {
			// With shutdown true, a reinitialization aims for zero pieces and no borders, so
			// pooled piece states go back before the main ones do.
			this.DeactivateAllLayouts(true);
			Game.ctx.materials.animStates.Free(_currsprite);
			Game.ctx.materials.animStates.Free(_currmask);
			_currsprite = _currmask = null;
			base.OnBeforeDestroyed();
		}

		/* Animation methods */

		public string GetAnimation() {
			return _animname;
		}

		/// <summary>
		/// Returns true only when a new entry was picked; asking for the current name again without
		/// forcerestart leaves the running frame alone.
		/// </summary>
		public bool SetAnimation(string name, bool forcerestart = false, SpriteConfig.SpritePicker picker = null) {
			if (name != _animname || forcerestart) {
				_animname = name;
				PickNewSprite(picker);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Picks a random entry for the current name, resolves its atlas, fills the sprite and mask
		/// states, swaps the material, then sizes and places the quad and restarts the countdown. A
		/// null name or unknown entry leaves everything unchanged.
		/// </summary>
		private void PickNewSprite(SpriteConfig.SpritePicker picker = null) {
			var name = _animname;
			if (name == null) {
				return;
			}

			var materials = Game.ctx.materials;
			var anim = this.config.FindRandomAnimationEntry(name, picker);
			if (anim == null) {
				Logger.Warning("Invalid animation " + name + " for entity " + _entity.GetUniqueName());
				return;
			}

			/* Get the sprite and create the material datas */
			var matname = anim.FindAtlas(this.config);
			var atlas = materials.GetAtlas(matname, anim.img);
			var sprite = materials.GetSprite(matname, anim.img);
			// With no mask image the mask state gets a null sprite.
			var mask = (anim.mask == null ? null : materials.GetSprite(matname, anim.mask));

			_currsprite.SetState(matname, atlas, anim, sprite);
			_currmask.SetState(matname, atlas, anim, mask);	
			// The material is set before SetScale so that UpdateUVs, reached through SetScale,
			// reads the new texture's size.
			this.RefreshSpriteMaterials();

			if (_currsprite.isValid) {
				this.SetScale(_currsprite.scaledframew, _currsprite.scaledframeh);
				this.MoveAnimation(_rawpos);
			}

			if (anim.IsPlayingForever) {
				_secondsToNextRandomSprite = Mathf.Infinity;
			}
			else {
				// For example, playhours 2 gives two calendar hours' worth of simulation seconds
				// before the next pick.
				_secondsToNextRandomSprite = anim.playhours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
			}
		}

		private void RefreshSpriteMaterials() {
			var currsprite = _currsprite;
			if (currsprite == null || currsprite.anim == null) {
				return;
			}

			// The material is shared, looked up by atlas, image and the recoloring flag rather
			// than built per entity.
			var dupe = Game.ctx.materials.GetMaterial(currsprite.atlasname, currsprite.anim.img, _recoloring);
			_currsprite.renderer.sharedMaterial = dupe;
		}

		/* Movement Methods */

		public void MoveAnimation(WorldPos pos) {
			this.MoveAnimation(new Vector2(pos.x, pos.y));
		}

		/// <summary>
		/// Depth is built in steps: the entry's layer depth, replaced by the override layer if one
		/// is set, then a wobble, by grid column for floor entities or by entity id when the atlas
		/// has a nonzero zrandgroup, so overlapping sprites in one layer sort consistently.
		/// </summary>
		public void MoveAnimation(Vector2 pos) {
			_rawpos = pos;
			var animpos = this.FindAnimationOffset();
			var z = 0f;
			if (_currsprite.anim != null) {
				z = _currsprite.anim.layerdepth;
			}

			if (_hasLayerOverride) {
				z = AnimationEntry.FindDepth(_layerOverride);
			}

			if (_currsprite.anim != null && _currsprite.atlas != null) {
				var zgrid = _currsprite.atlas.zrandgroup;
				if (_entity.config.floor != null) {
					z = z + FindFloorDepthWobble(zgrid, pos, MAXID_WALLS);
				}
				else if (_currsprite.atlas.zrandgroup != 0) {
					z = z + FindDepthWobble(zgrid, _entity.id, MAXID_ENTITIES);
				}
			}

			var p = new Vector3(pos.x + animpos.x, pos.y + animpos.y, z);
			this.transform.position = p;
		}

		public void SetRecoloring(bool recoloring) {
			_recoloring = recoloring;
			this.RefreshSpriteMaterials();
			this.RefreshSubspriteMaterials();
		}

		/** Find a z value from +0 to +0.5 based on a quasi-random pattern */
		private static float FindDepthWobble(int randgroup, int id, int maxid = 10000) {
			var offset = id % maxid;
			var mapped = (float)offset / (float)maxid;
			mapped += (randgroup - 1);
			return mapped * WOBBLE_RANGE;
		}

		/// <summary>
		/// Offset is the tile's column counted from the map's left edge, so every floor tile in one
		/// column shares a depth.
		/// </summary>
		private static float FindFloorDepthWobble(int randgroup, Vector2 pos, int maxid = 1000) {
			var worldpos = (WorldPos)pos;
			var gridpos = Game.ctx.board.grid.WorldPosToGridPos(worldpos);
			var mapleft = -Game.ctx.board.grid.mapleft;
			var offset = mapleft - gridpos.x;
			return FindDepthWobble(randgroup, offset, maxid);
		}

		private Vector2 FindAnimationOffset() {
			// animation pixels appear up and to the right of entity position
			if (_currsprite.anim != null) {
				// With centerx off the quad is shifted by half its size so its bottom-left corner
				// sits on the entity position; for scale 32 by 48 and dx = dy = 0 the offset is
				// (16, 24).
				return new Vector2((config.centerx ? 0f : _scale.x / 2f) + _currsprite.anim.dx, _scale.y / 2f + _currsprite.anim.dy);
			}
			else {
				return new Vector2(0f, 0f);
			}
			
		}

		public Vector3 GetAnimationPosition() {
			return (Vector3)_rawpos;
		}

		public Vector3 GetAnimationTopPosition() {
			// Raw position plus the full sprite height.
			return (Vector3)_rawpos + (Vector3.up * _scale.y);
		}

		public bool IsPointInsideAnimation(Vector2 point) {
			// transform.position already includes the animation offset, so the test is against the
			// drawn quad; z is ignored.
			var position = (Vector2)transform.position;	// center
			var halfwidth = _scale.x / 2f;
			var halfheight = _scale.y / 2f;
			return point.x >= (position.x - halfwidth) && point.x <= (position.x + halfwidth) &&
				   point.y >= (position.y - halfheight) && point.y <= (position.y + halfheight);
		}

		/* Scale methods */

		public void SetScale(float x, float y) {
			// The offset in MoveAnimation depends on scale, so an actual change re-positions the
			// quad and rewrites UVs; equal sizes return early.
			if (_scale.x != x || _scale.y != y) {
				_scale = new Vector3(x, y, 1f);
				this.transform.localScale = _scale;
				this.MoveAnimation(_rawpos);
				this.UpdateFrame();
			}
		}

		public void ForceBackdropPieceDepth(float z, bool includeLayerOffset = true) {
			for (int i = 0, ilen = _layoutPieces.Count; i < ilen; i++) {
				var piece = _layoutPieces[i];
				// The layer depth is divided by 1000 so layers keep their order within a narrow
				// band above z; for z 5 and layerdepth 20 the piece sits at 5.02.
				var pieceZ = z + (includeLayerOffset ? piece.state.anim.layerdepth / 1000f : 0f);
				piece.transform.position = piece.transform.position.SetZ(pieceZ);
				// Also scatters each piece's frame and timer using the entity's own generator.
				piece.state.RandomizeFrameAndTimeLeft(_entity.data.ident.rng);
			}
		}

		/* Life cycle methods */

		private void Start() {
			this.UpdateFrame();
		}

		private void Update() {
			// Frames advance by simulation time, not by frame time.
			var deltaTimeSimSeconds = Game.ctx.clock.deltaTimeSim;

			if (_hasanimations && _currsprite.isValid) {
				this.UpdateAnimationsFrames(deltaTimeSimSeconds);
			}
			if (_hasanimatedlayouts) {
				this.RefreshLayoutPieces(deltaTimeSimSeconds);
			}
		}

		private void UpdateAnimationsFrames(float deltaSimSeconds) {
			var updateframe = _currsprite.AdvanceFrame(deltaSimSeconds);
			// The mask copies the sprite's frame each tick so its uv2 region stays on the same
			// frame as the sprite.
			_currmask.CopyFrameState(_currsprite);
			if (updateframe) {
				this.UpdateFrame();
			}

			/* Pick a new sprite after a certain amount of time has passed */
			_secondsToNextRandomSprite -= deltaSimSeconds;
			if (_secondsToNextRandomSprite <= 0f) {
				_secondsToNextRandomSprite += _currsprite.anim.playhours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
				_secondsToNextRandomSprite = (_secondsToNextRandomSprite > 0f ? _secondsToNextRandomSprite : 0f);
				// PickNewSprite restarts the countdown from whichever entry it chooses.
				this.PickNewSprite();
			}
		}

		public void RandomizeFrame(MideTra.Math.Xorshift rng) {
			if (_currsprite.isValid) {
				_currsprite.RandomizeFrame(rng);
				// The mask is kept on the same frame as the sprite.
				_currmask.frame = _currsprite.frame;
			}
		}

		private void UpdateFrame() {
			if (_currsprite.isValid) {
				UpdateUVs(_currsprite, true, false);
				UpdateUVs(_currmask, false, true);
			}
		}

		/// <summary>
		/// Frames of an animation lie side by side in one strip on the atlas, so frame n starts n
		/// frame-widths right of the sprite's origin. Pixel values are divided by the size of the
		/// texture on the renderer's material, so that material must already be the sprite's. For a
		/// 512-wide texture, frame x 64, raw width 32 and frame 2: u 0.125, w 0.0625, start 0.25.
		/// </summary>
		private static void UpdateUVs(AnimationState state, bool setuv = true, bool setuv2 = false) {
			var uvs = tmp_nouvs;
			if (state.isValid) {
				var sprite = state.spritedef;
				var tex = state.renderer.sharedMaterial.mainTexture;
				var hflip = state.anim.hflip;
				
				var u = sprite.frame.x / tex.width;
				var v = sprite.frame.y / tex.height;
				var w = state.rawframew / tex.width;
				var h = state.rawframeh / tex.height;

				var offx = state.frame * w;
				
				/** uvs start in bottom left **/
				var startx = u + offx;
				// Sprite rects count y from the top while UVs count from the bottom; with v 0 and
				// h 0.25, starty is 0.75 and y1 is 1.
				var starty = 1f - (v + h);
				// A horizontal flip swaps which x goes to the left and right vertices.
				var x2 = (hflip ? startx : startx + w);
				var x1 = (hflip ? startx + w : startx);
				var y2 = starty;
				var y1 = starty + h;

				tmp_uvs[0].Set(x1, y2); // bottom left 
				tmp_uvs[1].Set(x2, y1); // top right
				tmp_uvs[2].Set(x2, y2); // bottom right
				tmp_uvs[3].Set(x1, y1); // top left

				uvs = tmp_uvs;
			}

			// An invalid state writes the empty array, clearing the chosen channel.
			var mesh = state.mf.mesh;
			if (setuv) {
				mesh.uv = uvs;
			}
			if (setuv2) {
				mesh.uv2 = uvs;
			}
		}

		/* Coloring methods */

		public void SetColor(UnityEngine.Color c, bool checkEmissive = false) {
			// The main mesh is tinted only for animated sprites; with layouts every child mesh
			// gets the color except canvas children and those without a MeshFilter, and emissive
			// pieces keep white when checkEmissive is set.
			for (int i = 0, ilen = tmp_colors.Length; i < ilen; i++) {
				tmp_colors[i] = c;
			}

			if (config.hasanimations) {
				_currsprite.mf.mesh.colors = tmp_colors;
			}

			if (config.haslayouts) {
				for (int i = 0, ilen = (int)transform.childCount; i < ilen; i++) {
					var ic = transform.GetChild(i);
					if (ic.GetComponent<UnityEngine.Canvas>() != null) { continue; }
					var colors = tmp_colors;

					if (checkEmissive) {
						var ils = ic.GetComponent<LayoutSubsprite>();
						if (ils.state.anim != null && ils.state.anim.emissive) {
							colors = tmp_emissive;
						}
					}

					var mf = ic.GetComponent<MeshFilter>(); // avoid textless pieces

					if (mf != null) {
						mf.mesh.colors = colors;
					}
				}
			}
		}

		public void ClearColor() {
			this.SetColor(UnityEngine.Color.white);
		}

		public void SetColorPaletteIndices(byte[] indices) {
			// Needs at least four bytes: r, g, b and a, in that order.
			SetColorPaletteIndices(indices[0], indices[1], indices[2], indices[3]);
		}

		/*	colors shader uses palette colors
		 *  r, g, and b are palette indices
		 *  alpha channel colors are as follows:
		 *  0: totally transparent.
		 *  7: remove remaining areas of pink from sprite (palette index 0).
		 *  	will erase outlines and features left in shadow.
		 *  	does not affect floor decals or walls.
		 *  15: totally opaque, shows underlying texture (default).
		 *  8-14: emissive textures, require a fallback sprite layer though.
		 *  1-6: remap to an emissive opaque value.
		 *  	will pull pixels out of the shadow and render them "self-lit".
		 *  	will also bring out hidden floor decals and wall features.
		 */
		public void SetColorPaletteIndices(byte r, byte g, byte b, byte a) {
			// The low nibble becomes alpha in sixteenths, so a = 7 gives 0.4375 and a = 15 gives
			// 0.9375; 0 gives 0 and 0xff is mapped to 1/16.
			var alpha = (a & 0xf) / 16f;
			if (a == 0 | a == 0xff) {
				alpha = (a == 0 ? 0f : (1f / 16f));
			}
			// Each index is centered in its step, so r = 3 becomes 3/256 + 1/512.
			var c = new UnityEngine.Color(
				((float)r / 256f) + HALF_PIXEL,
				((float)g / 256f) + HALF_PIXEL,
				((float)b / 256f) + HALF_PIXEL,
				alpha
			);

			if (config.hasanimations) {
				// Only the main sprite's mesh receives palette colors; layout pieces are
				// untouched.
				_currsprite.mf.mesh.colors = new UnityEngine.Color[] { c, c, c, c };
			}
		}

		public void SetHighlight(float amount = 0.2f) {
			_shaderhighlight = amount;
			this.RefreshShaderHighlightAndAlpha();
		}

		public void ClearHighlight() {
			this.SetHighlight(0f);
		}

		public void SetAlpha(float amount) {
			_shadermaxalpha = amount;
			this.RefreshShaderHighlightAndAlpha();
		}

		public void SetGrimeAlphaFromGrime(float grime, float threshold) {
			if (grime < threshold) {
				_grimealpha = 0f;
			}
			else {
				// frac is 0 at the threshold and 1 at grime 1; below the threshold grime adds
				// nothing.
				var frac = (grime - threshold) / (1 - threshold);
				_grimealpha =  frac.Interpolate(0.1f, 0.4f);
			}

			this.RefreshShaderHighlightAndAlpha();
		}

		/// <summary>
		/// Packs max alpha into tangent z and highlight into w for all four vertices. Grime pieces
		/// get alpha scaled by grime alpha, so max alpha 0.5 and grime alpha 0.4 give 0.2; border
		/// pieces and non-layout children are skipped.
		/// </summary>
		private void RefreshShaderHighlightAndAlpha() {
			for (int i = 0; i < tmp_tangents.Length; i++) {
				tmp_tangents[i] = new Vector4(0f, 0f, _shadermaxalpha, _shaderhighlight);
			}

			for (int i = 0; i < tmp_grime_tangents.Length; i++) {
				tmp_grime_tangents[i] = new Vector4(0f, 0f, _grimealpha * _shadermaxalpha, _shaderhighlight);
			}

			/* Anim layer */
			if (this.config.hasanimations) {
				_currsprite.mf.mesh.tangents = tmp_tangents;
			}

			/* Subsprite pieces */
			if (this.config.haslayouts) {		
				for (int i = 0, ilen = (int)transform.childCount; i < ilen; i++) {
					var ic = transform.GetChild(i);
					var ils = ic.GetComponent<LayoutSubsprite>();
					if (ils == null) { continue; }

					if (ils.type == LayoutPieceType.LayoutPiece) {
						ils.state.mf.mesh.tangents = tmp_tangents;
					}
					else if (ils.type == LayoutPieceType.GrimePiece) {
						ils.state.mf.mesh.tangents = tmp_grime_tangents;
					}
				}
			}
		}
		
		/* Visibility methods */

		public bool IsVisible {
			get { return vis.IsVisible; }
		}

		public void SetVisibility(VisibilityConstraint constraint, bool visible) {
			// Visibility is held per constraint in the stack and read back through IsVisible.
			vis.Set(_entity, constraint, visible);
		}

		/* Layout methods */

		public LayoutType currentActiveLayoutType {
			get { return _layouts.top; }
		}

		public void ToggleLayout(LayoutType layout, bool activate) {
			if (activate) {
				this.ActivateLayout(layout);
			}
			else {
				this.DeactivateLayout(layout);
			}
		}

		public void ActivateLayout(LayoutType layout) {
			if (this.config.haslayouts) {
				// Pieces are rebuilt only when the stack reports a change.
				var changed = _layouts.Activate(layout);
				if (changed) {
					this.ReinitializeLayoutPieces(false);
				}
			}
		}

		public void DeactivateLayout(LayoutType layout) {
			if (this.config.haslayouts) {
				var changed = _layouts.Deactivate(layout);
				if (changed) {
					this.ReinitializeLayoutPieces(false);
				}
			}
		}

		public void DeactivateAllLayouts(bool shutdown) {
			if (this.config.haslayouts) {
				var changed = _layouts.DeactivateAll();
				if (changed) {
					this.ReinitializeLayoutPieces(shutdown);
				}
			}
		}

		public void ReplaceLayoutType(LayoutType layout) {
			// Rebuilds whenever the top differs, without depending on the stack's change results.
			if (this.config.haslayouts && _layouts.top != layout) {
				_layouts.DeactivateAll();
				_layouts.Activate(layout);
				this.ReinitializeLayoutPieces(false);
			}
		}

		/* Forced layouts: have to be declared in the entity config */
		public bool ForceLayoutName(string name) {
			if (name == null) {
				_layoutOverride = null;
				return true;
			}
			else if (this.config.haslayouts && this.config.layouts.Contains(name)) {
				_layoutOverride = name;
				return true;
			}
			else {
				Logger.Warning("Invalid forced layout name: " + name + " - not declared in template for " + _entity.GetUniqueName());
				_layoutOverride = null;
				return false;
			}
		}

		public string GetActiveLayoutName() {
			if (_layoutOverride != null) {
				return _layoutOverride;
			}
			else if (!this.config.haslayouts) {
				return null;
			}
			else if (this.config.layouts.Count == 1) {
				return this.config.layouts[0];
			}
			else {
				// Several layouts are shared out by entity id so each entity keeps the same
				// choice; with 3 layouts, id 7 picks index 1.
				var index = _entity.id % this.config.layouts.Count;	
				return this.config.layouts[index];
			}
		}

		public LayoutDefinition FindActiveLayout() {
			var name = GetActiveLayoutName();
			if (name == null) {
				return null;
			}
			else {
				return Game.ctx.layouts.GetLayoutsUnsafeOrNull(name, _entity.config);
			}
		}

		private List<AnimationEntry> GetActiveLayoutEntries() {
			var name = this.GetActiveLayoutName();
			if (name == null) {
				return null;
			}
			// Pieces come from the active name, filtered by the layout type at the top of the
			// stack.
			var layoutset = Game.ctx.layouts.GetLayoutPieces(name, _layouts.top, _entity.config);
			return layoutset;
		}

		/** For pieces */

		/* WARNING: I expect this is a very expensive function, but I'm going to do things the obviously
		 * slow way first for debugging, then optimize after we have a good idea of the system...
		 */
		internal void ReinitializeLayoutPieces(bool shutdown = false) {
			this.EnsureBorderPieceCount(shutdown);
			var entries = GetActiveLayoutEntries();			
			var desiredCount = (!shutdown && entries != null) ? entries.Count : 0;

			var changed = this.EnsureLayoutPieceCount(desiredCount);

			this.SetLayoutPieces(desiredCount, entries);
			if (changed) {
				this.ClearHighlight();
			}

			if (!shutdown) {
				this.RefreshShaderHighlightAndAlpha();
			}
		}

		private void EnsureBorderPieceCount(bool shutdown) {
			var wantsborders = !shutdown && (this.config.borders != BordersType.None);
			var hasborders = _borderPieces.Count > 0;

			if (wantsborders && !hasborders) {
				this.AddBorder();
			}
			if (!wantsborders && hasborders) {
				this.RemoveBorder();
			}
		}

		private bool EnsureLayoutPieceCount(int desiredCount) {
			// Pieces are added or removed only at the tail; having 5 and wanting 2 removes the
			// last three.
			var addpieces = desiredCount - _layoutPieces.Count;			
			var changed = addpieces != 0;
			while (addpieces != 0) {
				if (addpieces > 0) {
					this.CreateLayoutPiece();
					addpieces--;
				}
				else {
					this.RemoveLayoutPiece();
					addpieces++;
				}
			}
			return changed;
		}

		public List<LayoutSubsprite> GetLayoutPiecesUnsafe() {
			return _layoutPieces;
		}

		public void ForEachLayoutPiece(Action<LayoutSubsprite> proc) {
			_layoutPieces.ForEach(proc);
		}
		
		private GameObject CreateLayoutPiece() {
			var go = GameObject.CreatePrimitive(PrimitiveType.Quad);
			// The primitive's collider is removed, leaving a purely visual quad.
			Destroy(go.GetComponent<Collider>());

			var r = go.GetComponent<Renderer>();
			CleanUpRendererComponent(r);
			// Starts with the main sprite's material; SetPiece and RefreshSubspriteMaterials
			// assign the piece's own afterwards.
			r.sharedMaterial = _currsprite.renderer.sharedMaterial;

			// Parenting keeps local values, since SetPiece positions pieces in the entity's local
			// space.
			go.transform.SetParent(this.transform, false);

			var ls = go.AddComponent<LayoutSubsprite>();
			ls.Initialize(LayoutPieceType.LayoutPiece);
			_layoutPieces.Add(ls);

			return go;
		}

		private void RemoveLayoutPiece() {
			if (_layoutPieces.Count > 0) {
				var piece = _layoutPieces[_layoutPieces.Count - 1];
				_layoutPieces.RemoveAt(_layoutPieces.Count - 1);

				// The pooled state goes back before the object is destroyed, and unparenting first
				// takes the piece out of childCount loops at once.
				Game.ctx.materials.animStates.Free(piece.state);
				piece.state = null;

				piece.transform.SetParent(null);
				Destroy(piece.gameObject);
			}
		}

		/// <summary>
		/// entries must hold at least count items; ReinitializeLayoutPieces passes exactly
		/// entries.Count.
		/// </summary>
		private void SetLayoutPieces(int count, List<AnimationEntry> entries) {
			for (int i = 0; i < count; i++) {
				var piece = _layoutPieces[i];
				this.SetPiece(i, piece, entries[i]);
			}
			this.RefreshSubspriteMaterials();
			// Per-frame piece updates in Update run only when some piece has a positive fps.
			_hasanimatedlayouts = _layoutPieces.Any(LayoutSubsprite.IsAnimated);
			// A zero-time pass lets each state report whether its UVs need writing.
			RefreshLayoutPieces(0f);
		}

		private void RefreshLayoutPieces(float deltaSimSeconds) {
			for (int i = 0, ilen = _layoutPieces.Count; i < ilen; i++) {
				var piece = _layoutPieces[i];

				var updateframe = piece.state.AdvanceFrame(deltaSimSeconds);
				if (updateframe) {
					UpdateUVs(piece.state);
				}
			}
		}

		private void SetPiece(int i, LayoutSubsprite sub, AnimationEntry entry) {
			var materials = Game.ctx.materials;

			/* Get the sprite and create the material datas */
			var matname = entry.FindAtlas(this.config);
			var sprite = materials.GetSprite(matname, entry.img);
			var atlas = materials.GetAtlas(matname, entry.img);

			// Grime-layer entries become grime pieces, which receive the grime tangents in
			// RefreshShaderHighlightAndAlpha.
			sub.type = (entry.layer == AnimationLayer.Grime ? LayoutPieceType.GrimePiece : LayoutPieceType.LayoutPiece);

			sub.state.SetState(matname, atlas, entry, sprite);
			
			if (sub.state.isValid) {
				var z = entry.layerdepth;
				if (atlas.zrandgroup != 0) {
					// The wobble is keyed by piece index with maxid 100, so pieces in one layout
					// spread apart in depth.
					z = z + FindDepthWobble(atlas.zrandgroup, i, 100);
				}

				var width = sub.state.scaledframew;
				var height = sub.state.scaledframeh;
				sub.transform.localScale = new Vector3(width, height, 1f);
				// Local position puts the piece's bottom-left corner at the entry's dx, dy.
				sub.transform.localPosition = new Vector3(entry.dx + width / 2f, entry.dy + height / 2f, z);
			}
			sub.gameObject.name = entry.img;
		}

		private void RefreshSubspriteMaterials() {
			for (int i = 0, ilen = _layoutPieces.Count; i < ilen; i++) {
				var piece = _layoutPieces[i];
				var dupe = Game.ctx.materials.GetMaterial(piece.state.atlasname, piece.state.anim.img, _recoloring);
				piece.gameObject.GetComponent<Renderer>().sharedMaterial = dupe;
			}
		}

		private void RemoveBorder() {
			for (int i = 0, ilen = _borderPieces.Count; i < ilen; i++) {
				var piece = _borderPieces[i];
				Game.ctx.materials.animStates.Free(piece.state);
				piece.state = null;
				piece.transform.SetParent(null);
				Destroy(piece.gameObject);
			}
			_borderPieces.Clear();
		}

		/// <summary>
		/// The rectangle is the placement footprint in cells times the cell size, or the custom
		/// rect when one is set. Every non-None type gets the bottom and top strips; drawtopbottom
		/// adds the strip at the left edge and drawleft the one at the right edge.
		/// </summary>
		private void AddBorder() {
			var prefab = Game.serv.resources.GetOrLoadGlobalResource(BORDERPREFAB);
			var btype = config.borders;
			var size = _entity.config.placement.size;

			var bx = 0f;
			var by = 0f;
			var width = size.x * Grid.CELLSIZE.x;
			var height = size.y * Grid.CELLSIZE.y;

			if (btype == BordersType.Custom && config.bordersize != null) {
				bx = config.bordersize.dx * Grid.CELLSIZE.x;
				width = config.bordersize.w * Grid.CELLSIZE.x;
				by = config.bordersize.dy * Grid.CELLSIZE.y;
				height = config.bordersize.h * Grid.CELLSIZE.y;
			}

			var right = bx + width;
			var top = by + height;

			var verticalthickness = 6f;
			var horizontalthickness = 2f;
			var horizontalwidth = 4f;
			var verticaloffsetfromcenter = 2f;

			var hasborders = btype != BordersType.None;
			var drawtopbottom = btype == BordersType.Around || btype == BordersType.TopBottomLeft || btype == BordersType.Custom;
			var drawleft = btype == BordersType.Around || btype == BordersType.Custom;

			if (hasborders) {
				this.AddBorderAt(prefab, bx + width / 2, by + verticaloffsetfromcenter, width, horizontalwidth);
				this.AddBorderAt(prefab, bx + width / 2, top - verticaloffsetfromcenter, width, horizontalwidth);
			}
			if (drawtopbottom) {
				this.AddBorderAt(prefab, bx + horizontalthickness, by + height / 2, verticalthickness, height);
			}
			if (drawleft) {
				this.AddBorderAt(prefab, right - horizontalthickness, by + height / 2, verticalthickness, height);
			}
		}

		/// <summary>
		/// cx and cy are the strip's center in local space; w and h become its scale, and depth
		/// comes from the border layer.
		/// </summary>
		private void AddBorderAt(UnityEngine.Object prefab, float cx, float cy, float w, float h) {
			var z = AnimationEntry.FindDepth(AnimationLayer.Border);
			var go = Instantiate(prefab) as GameObject;
			go.transform.SetParent(this.transform, false);
			go.transform.localScale = new Vector3(w, h, 1f);
			go.transform.localPosition = new Vector3(cx, cy, z);

			var bs = go.AddComponent<LayoutSubsprite>();
			bs.Initialize(LayoutPieceType.BorderPiece);

			_borderPieces.Add(bs);
		}

	}

	/// <summary>
	/// A child quad of a SpriteComponent; its pooled state is taken in Initialize and returned by
	/// the owning component when the piece is removed.
	/// </summary>
	public class LayoutSubsprite : MonoBehaviour {
		
		public LayoutPieceType type;
		public AnimationState state;

		public LayoutSubsprite() {
		}

		public void Initialize(LayoutPieceType type) {
			var r = GetComponent<Renderer>();
			var mf = GetComponent<MeshFilter>();

			// Initialize must run before the piece is used, since state starts out null.
			this.state = Game.ctx.materials.animStates.Allocate();
			this.state.SetCaches(r, mf);
			this.type = type;
		}

		public bool isLayoutPiece {
			get { return type == LayoutPieceType.LayoutPiece || type == LayoutPieceType.GrimePiece; }
		}

		public bool isBorderPiece {
			get { return type == LayoutPieceType.BorderPiece; }
		}

		/// <summary>
		/// Pieces whose entry has a positive fps count as animated.
		/// </summary>
		public static bool IsAnimated(LayoutSubsprite sub) {
			return sub.state != null && sub.state.anim != null && sub.state.anim.fps > 0f;
		}

	}

}
