// The .stg stage file: FlatBuffers tables, readers and builders written in flatc's generated style.
using Google.FlatBuffers;

namespace TorretroStageData
{
    /// <summary>
    /// Root table of a stage. Slots: 0 move_count, 1 time_count, 2 target_score, 3 star_score[],
    /// 4 exp_rate[], 5 target[], 6 piece_drop[], 7 piece_map[], 8 tenkis[], 9 continue_num,
    /// 10 piece_limit, 11 dyna_count, 12 gimmick_tutorial[] (strings).
    /// </summary>
    public struct gameStageData : IFlatbufferObject
    {
        /// <summary>
        /// Cursor over the buffer. bb_pos is where this table starts, and every field reader below
        /// goes through its vtable.
        /// </summary>
        private Table __p;
        public ByteBuffer ByteBuffer { get { return __p.bb; } }
        /// <summary>
        /// Convenience overload that allocates a new struct. The second overload reuses a struct
        /// passed in.
        /// </summary>
        public static gameStageData GetRootAsgameStageData(ByteBuffer _bb) { return GetRootAsgameStageData(_bb, new gameStageData()); }
        /// <summary>
        /// The buffer begins, at its current Position, with a 32-bit offset to the root table, and
        /// adding Position makes it an absolute index. Position must therefore point at the start
        /// of the stage data.
        /// </summary>
        public static gameStageData GetRootAsgameStageData(ByteBuffer _bb, gameStageData obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
        public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
        public gameStageData __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

        /// <summary>
        /// Each field sits at vtable offset 4 + 2 × slot, so MoveCount (slot 0) uses 4 and
        /// DynaCount (slot 11) uses 26. __offset returns 0 for a field that was never written, and
        /// the getter then returns the default 0.
        /// </summary>
        public int MoveCount { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int TimeCount { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int TargetScore { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        /// <summary>
        /// Scalar vector elements are 4-byte ints stored back to back, so StarScore(2) reads at the
        /// vector's data start plus 8. An absent vector yields 0 for any j.
        /// </summary>
        public int StarScore(int j) { int o = __p.__offset(10); return o != 0 ? __p.bb.GetInt(__p.__vector(o) + j * 4) : (int)0; }
        public int ExpRate(int j) { int o = __p.__offset(12); return o != 0 ? __p.bb.GetInt(__p.__vector(o) + j * 4) : (int)0; }
        /// <summary>
        /// Table vectors hold offsets to element tables, and __indirect follows the one at j. The
        /// returned struct is a view into the same buffer, and an absent vector gives null rather
        /// than a default.
        /// </summary>
        public _target? Target(int j) { int o = __p.__offset(14); return o != 0 ? (_target?)(new _target()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
        /// <summary>
        /// Bounds j for Target. It reads the element count stored just before the vector data and
        /// is 0 when the vector is absent.
        /// </summary>
        public int TargetLength { get { int o = __p.__offset(14); return o != 0 ? __p.__vector_len(o) : 0; } }
        public _pieceDropOne? PieceDrop(int j) { int o = __p.__offset(16); return o != 0 ? (_pieceDropOne?)(new _pieceDropOne()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
        public int PieceDropLength { get { int o = __p.__offset(16); return o != 0 ? __p.__vector_len(o) : 0; } }
        public _pieceMapOne? PieceMap(int j) { int o = __p.__offset(18); return o != 0 ? (_pieceMapOne?)(new _pieceMapOne()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
        public int PieceMapLength { get { int o = __p.__offset(18); return o != 0 ? __p.__vector_len(o) : 0; } }
        public _tenkiOne? Tenkis(int j) { int o = __p.__offset(20); return o != 0 ? (_tenkiOne?)(new _tenkiOne()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
        public int TenkisLength { get { int o = __p.__offset(20); return o != 0 ? __p.__vector_len(o) : 0; } }
        public int ContinueNum { get { int o = __p.__offset(22); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int PieceLimit { get { int o = __p.__offset(24); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int DynaCount { get { int o = __p.__offset(26); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        /// <summary>
        /// Strings are also stored as offsets: __string follows the one at j and decodes the text.
        /// An absent vector returns null.
        /// </summary>
        public string GimmickTutorial(int j) { int o = __p.__offset(28); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
        public int GimmickTutorialLength { get { int o = __p.__offset(28); return o != 0 ? __p.__vector_len(o) : 0; } }

        /// <summary>
        /// 13 reserves vtable room for slots 0 to 12. Every vector, string and child table
        /// referenced here must be built before this call, because the builder can't build one
        /// object inside another open one.
        /// </summary>
        public static void StartgameStageData(FlatBufferBuilder builder) { builder.StartTable(13); }
        /// <summary>
        /// With default settings, AddInt skips a value equal to the default, so a move count of 0
        /// is not stored and reads back as 0 through the missing-field path.
        /// </summary>
        public static void AddMoveCount(FlatBufferBuilder builder, int moveCount) { builder.AddInt(0, moveCount, 0); }
        public static void AddTimeCount(FlatBufferBuilder builder, int timeCount) { builder.AddInt(1, timeCount, 0); }
        public static void AddTargetScore(FlatBufferBuilder builder, int targetScore) { builder.AddInt(2, targetScore, 0); }
        /// <summary>
        /// The vector must already be built; its offset is written into slot 3.
        /// </summary>
        public static void AddStarScore(FlatBufferBuilder builder, VectorOffset starScoreOffset) { builder.AddOffset(3, starScoreOffset.Value, 0); }
        /// <summary>
        /// StartVector(4, n, 4) reserves n 4-byte elements aligned to 4. The builder writes
        /// backwards from the end, so elements are added last to first: for {100, 200, 300} it adds
        /// 300, 200, 100, and StarScore(0) later reads 100.
        /// </summary>
        public static VectorOffset CreateStarScoreVector(FlatBufferBuilder builder, int[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddInt(data[i]); return builder.EndVector(); }
        public static void AddExpRate(FlatBufferBuilder builder, VectorOffset expRateOffset) { builder.AddOffset(4, expRateOffset.Value, 0); }
        public static VectorOffset CreateExpRateVector(FlatBufferBuilder builder, int[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddInt(data[i]); return builder.EndVector(); }
        public static void AddTarget(FlatBufferBuilder builder, VectorOffset targetOffset) { builder.AddOffset(5, targetOffset.Value, 0); }
        /// <summary>
        /// Same reverse fill, but each element is the offset of a _target table built earlier.
        /// </summary>
        public static VectorOffset CreateTargetVector(FlatBufferBuilder builder, Offset<_target>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
        public static void AddPieceDrop(FlatBufferBuilder builder, VectorOffset pieceDropOffset) { builder.AddOffset(6, pieceDropOffset.Value, 0); }
        public static VectorOffset CreatePieceDropVector(FlatBufferBuilder builder, Offset<_pieceDropOne>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
        public static void AddPieceMap(FlatBufferBuilder builder, VectorOffset pieceMapOffset) { builder.AddOffset(7, pieceMapOffset.Value, 0); }
        public static VectorOffset CreatePieceMapVector(FlatBufferBuilder builder, Offset<_pieceMapOne>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
        public static void AddTenkis(FlatBufferBuilder builder, VectorOffset tenkisOffset) { builder.AddOffset(8, tenkisOffset.Value, 0); }
        public static VectorOffset CreateTenkisVector(FlatBufferBuilder builder, Offset<_tenkiOne>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
        public static void AddContinueNum(FlatBufferBuilder builder, int continueNum) { builder.AddInt(9, continueNum, 0); }
        public static void AddPieceLimit(FlatBufferBuilder builder, int pieceLimit) { builder.AddInt(10, pieceLimit, 0); }
        public static void AddDynaCount(FlatBufferBuilder builder, int dynaCount) { builder.AddInt(11, dynaCount, 0); }
        public static void AddGimmickTutorial(FlatBufferBuilder builder, VectorOffset gimmickTutorialOffset) { builder.AddOffset(12, gimmickTutorialOffset.Value, 0); }
        /// <summary>
        /// The string offsets must come from builder.CreateString calls made before this vector is
        /// started.
        /// </summary>
        public static VectorOffset CreateGimmickTutorialVector(FlatBufferBuilder builder, StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
        /// <summary>
        /// EndTable closes the table and writes its vtable. The returned offset is what
        /// FinishgameStageDataBuffer needs.
        /// </summary>
        public static Offset<gameStageData> EndgameStageData(FlatBufferBuilder builder) { int o = builder.EndTable(); return new Offset<gameStageData>(o); }
        /// <summary>
        /// Finish writes the root offset at the front, the value GetRootAsgameStageData reads back.
        /// The builder then holds a complete stage buffer.
        /// </summary>
        public static void FinishgameStageDataBuffer(FlatBufferBuilder builder, Offset<gameStageData> offset) { builder.Finish(offset.Value); }
    }

    /// <summary>A clear target. Slots: 0 id, 1 state, 2 type, 3 count.</summary>
    public struct _target : IFlatbufferObject
    {
        /// <summary>
        /// Element tables have no GetRoot method. They are reached only through gameStageData's
        /// vectors via __assign.
        /// </summary>
        private Table __p;
        public ByteBuffer ByteBuffer { get { return __p.bb; } }
        public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
        public _target __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

        /// <summary>
        /// Same scheme as the root table: slot n sits at vtable offset 4 + 2n, so Count (slot 3)
        /// reads offset 10. Any absent field reads as 0.
        /// </summary>
        public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int State { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int Type { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int Count { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

        /// <summary>
        /// One-call builder for a _target. It must run before StartgameStageData, because a table
        /// can't be built inside another open table.
        /// </summary>
        public static Offset<_target> Create_target(FlatBufferBuilder builder, int id = 0, int state = 0, int type = 0, int count = 0)
        {
            builder.StartTable(4);
            // Fields are added from the highest slot down. The vtable records each field's
            // position, so this order affects only the layout, not what the getters return.
            builder.AddInt(3, count, 0);
            builder.AddInt(2, type, 0);
            builder.AddInt(1, state, 0);
            builder.AddInt(0, id, 0);
            return new Offset<_target>(builder.EndTable());
        }
    }

    /// <summary>One entry of the drop table. Slots: 0 id, 1 state, 2 type, 3 probability.</summary>
    public struct _pieceDropOne : IFlatbufferObject
    {
        private Table __p;
        public ByteBuffer ByteBuffer { get { return __p.bb; } }
        public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
        public _pieceDropOne __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

        /// <summary>
        /// Probability reads vtable offset 10 (slot 3); an entry without it reads 0.
        /// </summary>
        public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int State { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int Type { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int Probability { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

        /// <summary>
        /// A 0 argument leaves that field out of the buffer, and its getter still returns 0.
        /// </summary>
        public static Offset<_pieceDropOne> Create_pieceDropOne(FlatBufferBuilder builder, int id = 0, int state = 0, int type = 0, int probability = 0)
        {
            builder.StartTable(4);
            builder.AddInt(3, probability, 0);
            builder.AddInt(2, type, 0);
            builder.AddInt(1, state, 0);
            builder.AddInt(0, id, 0);
            return new Offset<_pieceDropOne>(builder.EndTable());
        }
    }

    /// <summary>One board cell. Slots: 0 piece, 1 move_gimmick, 2 fix_gimmick.</summary>
    public struct _pieceMapOne : IFlatbufferObject
    {
        private Table __p;
        public ByteBuffer ByteBuffer { get { return __p.bb; } }
        public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
        public _pieceMapOne __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

        /// <summary>
        /// Slots 0 to 2 map to vtable offsets 4, 6 and 8.
        /// </summary>
        public int Piece { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int MoveGimmick { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int FixGimmick { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

        /// <summary>
        /// StartTable(3) sizes the vtable for exactly these three slots. The count in each Create
        /// method must equal the highest slot plus one, so adding a field means raising it.
        /// </summary>
        public static Offset<_pieceMapOne> Create_pieceMapOne(FlatBufferBuilder builder, int piece = 0, int moveGimmick = 0, int fixGimmick = 0)
        {
            builder.StartTable(3);
            builder.AddInt(2, fixGimmick, 0);
            builder.AddInt(1, moveGimmick, 0);
            builder.AddInt(0, piece, 0);
            return new Offset<_pieceMapOne>(builder.EndTable());
        }
    }

    /// <summary>One weather entry. Slots: 0 id, 1 probability.</summary>
    public struct _tenkiOne : IFlatbufferObject
    {
        private Table __p;
        public ByteBuffer ByteBuffer { get { return __p.bb; } }
        public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
        public _tenkiOne __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

        /// <summary>
        /// Id uses offset 4 and Probability uses offset 6, for slots 0 and 1.
        /// </summary>
        public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
        public int Probability { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

        public static Offset<_tenkiOne> Create_tenkiOne(FlatBufferBuilder builder, int id = 0, int probability = 0)
        {
            // Builds a two-slot table, adding probability first and then id; either is left out
            // when it is 0.
            builder.StartTable(2);
            builder.AddInt(1, probability, 0);
            builder.AddInt(0, id, 0);
            return new Offset<_tenkiOne>(builder.EndTable());
        }
    }
}
