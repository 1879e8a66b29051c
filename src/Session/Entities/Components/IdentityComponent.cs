/*
 * Gives entities deterministic pseudo-random values. On the first add, when no generator is saved,
 * it seeds a per-entity Xorshift from the entity id XOR the scenario seed, passed through a
 * TinyMT; a loaded entity keeps its saved generator. The static hash helpers all reseed one shared
 * TinyMT on every call, so each result depends only on its inputs.
 */
using MideTra.Math;
using Game.Entities.Config;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;

namespace Game.Session.Entities.Components
{
    public class IdentityComponent : BaseComponent
    {
        public IdentityComponent ()
        {
        }

        public IdentityConfig config { get { return _baseConfig as IdentityConfig; } }

        public override void OnAfterEntityAdded(bool loaded)
        {
            base.OnAfterEntityAdded(loaded);
            var data = entity.data.ident;
            if (data.rng == null)
            {
                data.modid = config.modid;
                // For example, id 5 with rngseed 3 gives a seed of 6, which TinyMT turns into the
                // Xorshift seed.
                uint seed = ((uint)entity.id) ^ Game.ctx.scenario.rngseed;
                tmp_rng.Init(seed);
                uint newseed = tmp_rng.Generate();
                data.rng = new Xorshift();
                data.rng.Init(newseed);
            }
        }

        private static void InitSRand(int id, uint salt)
        {
            // Spreads the salt into the high bits. Salt 1 gives perturb 65537, so id 2 seeds with
            // 65539, and salt 0 seeds with the id alone.
            uint perturb = salt ^ (salt << 16);
            uint seed = ((uint)id) ^ perturb;
            s_rand.Init(seed);
        }

        public static float HashToFloat(uint value) { s_rand.Init(value); return s_rand.GenerateFloat(); }

        public static uint Hash(uint value) { s_rand.Init(value); return s_rand.Generate(); }

        public float ConvertIdToHashFloat(uint salt = 0)
        {
            InitSRand(entity.id, salt);
            return s_rand.GenerateFloat();
        }

        public uint ConvertIdToHashUInt(uint salt = 0)
        {
            InitSRand(entity.id, salt);
            return s_rand.Generate();
        }

        public float ConvertIdToHashFloat(RandomRangeF range, uint salt = 0)
        {
            InitSRand(entity.id, salt);
            return s_rand.Generate(range);
        }

        static TinyMT tmp_rng = new TinyMT();
        /// <summary>
        /// This generator's state is overwritten by every hash call, so a value must be drawn right
        /// after its own InitSRand.
        /// </summary>
        static IRandom s_rand = new TinyMT();
    }
}
