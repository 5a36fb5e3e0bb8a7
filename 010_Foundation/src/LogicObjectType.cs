/*
 * Identifies each logic object type by an explicit numeric code and tags it with
 * System.ComponentModel Category and Description attributes. The 33 members fall into five
 * categories: Source (10), Gate (5), End (6), Processing (10) and Scripting (2). Declaration order
 * does not follow code order. The codes run from 0x15E to 0x17D with gaps at 0x163 and 0x17C, plus
 * PresetTable at 0x18E and the two scripts at 0x1F4 and 0x1F5. No member is 0, so
 * default(LogicObjectType) matches no name.
 */
using System.ComponentModel;

namespace Foundation
{
	public enum LogicObjectType
	{
        /// <summary>
        /// A member inserted here without an explicit value would get 0x171 and collide with
        /// LogicValue, so every new member needs its own explicit code.
        /// </summary>
        [Category("Source")]
        [Description("Comparator")]
        LogicComparator = 0x170, // 368

        [Category("Source")]
        [Description("Logic Source")]
        LogicSource = 0x15E, // 350

        [Category("Source")]
        [Description("Pulse")]
        Pulse = 0x165, // 357

        [Category("Source")]
        [Description("Calendar")]
        Calendar = 0x16A, // 362

        [Category("Source")]
        [Description("Value")]
        LogicValue = 0x171, // 369

        [Category("Source")]
        [Description("Event Monitor")]
        EventLogMonitor = 0x174, // 372
        /// <summary>
        /// Declared after EventLogMonitor although its code, 0x173, is one lower; only explicit
        /// values count, so declaration order can change freely.
        /// </summary>
        [Category("Source")]
        [Description("Device Monitor")]
        DeviceMonitor = 0x173, // 371

        // Gate Objects
        [Category("Gate")]
        [Description("AND")]
        AndGate = 0x160, // 352

        /// <summary>
        /// Category strings are plain text, so a misspelt "Gate" would form a separate sixth
        /// category for any reader grouping by Category.
        /// </summary>
        [Category("Gate")]
        [Description("OR")]
        OrGate = 0x161, // 353

        [Category("Gate")]
        [Description("NAND")]
        NandGate = 0x169, // 361

        [Category("Gate")]
        [Description("NOR")]
        NorGate = 0x168, // 360

        [Category("Gate")]
        [Description("NOT")]
        NotGate = 0x162, // 354

        // End Objects
        [Category("End")]
        [Description("Logic End")]
        LogicEnd = 0x15F, // 351

        [Category("End")]
        [Description("Preset Trigger")]
        PresetTrigger = 0x167, // 359

        /// <summary>
        /// PresetTable's code sits apart from the contiguous run, so range checks over 0x15E to
        /// 0x17D miss it.
        /// </summary>
        [Category("End")]
        [Description("Preset Table")]
        PresetTable = 0x18E, // 398

        [Category("End")]
        [Description("Serial Trigger/Table")]
        SerialTable = 0x16D, // 365

        // Processing Objects
        [Category("Processing")]
        [Description("Truth Table")]
        TruthTable = 0x164, // 356

        [Category("Processing")]
        [Description("Counter/Shifter")]
        Counter = 0x166, // 358

        [Category("Processing")]
        [Description("Counter Trigger")]
        CounterTrigger = 0x16B, // 363

        [Category("Processing")]
        [Description("Delay")]
        LogicDelay = 0x16C, // 364

        [Category("Processing")]
        [Description("Single Pulse Trigger")]
        PulseTrigger = 0x16E, // 366

        [Category("Processing")]
        [Description("Coupler")]
        Coupler = 0x16F, // 367

        [Category("Processing")]
        [Description("Timed Delay")]
        TimedDelay = 0x172, // 370

        [Category("Processing")]
        [Description("Snapshot")]
        Snapshot = 0x175, // 373

        /// <summary>
        /// Description differs from the member name here: a Description lookup gives "Priority
        /// Encoder", while ToString gives "Encoder".
        /// </summary>
        [Category("Processing")]
        [Description("Priority Encoder")]
        Encoder = 0x176,//374

        /// <summary>
        /// Ethernet - based pulse trigger
        /// </summary>
        [Category("End")]
        [Description("Ethernet Trigger/Table")]
        EthernetTrigger = 0x177, // 375
        /// <summary>
        /// The display object
        /// </summary>
        [Category("Processing")]
        [Description("LCD Display")]
        LogicDisplay = 0x178, //376
        /// <summary>
        /// designates a logic buzzer
        /// </summary>
        [Category("End")]
        [Description("Buzzer")]
        LogicBuzzer = 0x179, // 377

        // Locate Button Object
        [Category("Source")]
        [Description("Logic Locate")]
        LogicLocate = 0x17A, // 378

        // Source Select
        [Category("Source")]
        [Description("Logic Source Select")]
        LogicSourceSelect = 0x17B, // 379

        /// <summary>
        /// A Logic SCheduler Object.
        /// </summary>
        [Category("Source")]
        [Description("Scheduler")]
        LogicScheduler = 0x17D, // 381

        // Scripting Objects
        [Category("Scripting")]
        [Description("Logic Script")]
        LogicSourceScript = 0x1F4, // 500

        /// <summary>
        /// A member appended after this one without a value would become 0x1F6.
        /// </summary>
        [Category("Scripting")]
        [Description("System Script")]
        SystemLuaScript = 0x1F5, // 501
	}
}
