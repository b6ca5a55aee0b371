/*
 * Parses and writes a one-line daily item allowance that is tied to one machine. The text
 * constructor splits the line into four comma fields and throws InvalidDataException on a wrong
 * field count, non-integer counts or an unparsable date. It zeroes the used count when the stored
 * date is not today and binds the record to this device's id; ToString writes the fields back in
 * the same order.
 */
using System;
using System.IO;
using MelsaRia.Tools;

namespace MelsaRia.Licensing
{
	/// <summary>
	/// Per-machine daily item allowance, stored as one comma-separated line:
	/// available,used,date,machine id. For example, "100,5,&lt;date&gt;,melsaria".
	/// </summary>
	public class ItemCount
	{
		public const string DefaultMachineId = "melsaria";
		private const int NumberFieldsInLine = 4;

		public int AvailableItemsPerDay { get; set; }
		public int ItemsUsed { get; set; }
		public DateTime Today { get; private set; }
		public string MachineUniqueIdentifier { get; private set; }

		public ItemCount(string fromText)
		{
			// fields in item count:
			// field 1: AvailableItemsPerDay
			// field 2: ItemsUsed
			// field 3: Today's date
			// field 4: The machine's unique identifier

			var tokens = fromText.Split(',');
			if(tokens.Length != NumberFieldsInLine)
				throw new InvalidDataException($"The item count data line expects {NumberFieldsInLine} fields.");

			int i;
			if(Int32.TryParse(tokens[0], out i))
				this.AvailableItemsPerDay = i;
			else
				throw new InvalidDataException("The item count 'available items per day' must be an integer.");

			if(Int32.TryParse(tokens[1], out i))
				this.ItemsUsed = i;
			else
				throw new InvalidDataException("The item count 'items used' must be an integer.");

			// TryParse overwrites this start value. For example, "100,5,<yesterday>,x" gives
			// ItemsUsed 0, and Today is set to the current date either way.
			DateTime d = DateTime.Today.Date;
			if(DateTime.TryParse(tokens[2], out d))
			{
				if(d.Date != DateTime.Today.Date)
					this.ItemsUsed = 0;
				this.Today = DateTime.Today.Date;
			}
			else
			{
				throw new InvalidDataException("The item count 'date' must be a date mm/dd/yyyy.");
			}

			var machineId = MachineInfo.GetUniqueDeviceId();
			// A blank id, or "melsaria" in any letter case, takes this machine's id. Any other id
			// must match it exactly.
			if (string.IsNullOrWhiteSpace(tokens[3]) || tokens[3].ToLower() == DefaultMachineId)
				MachineUniqueIdentifier = machineId;
			else
			{
				if (machineId != tokens[3])
					throw new InvalidDataException(
						"Item count license is invalid. The current machine Id is not the same as the machine Id specified in the item count license.");

				MachineUniqueIdentifier = tokens[3];
			}
		}

		/// <summary>
		/// The default id is kept as given; parsing the written line later swaps it for the real
		/// device id.
		/// </summary>
		public ItemCount(int availableItemsPerDay, DateTime startDate, string machineId = DefaultMachineId)
		{
			this.AvailableItemsPerDay = availableItemsPerDay;
			this.Today = startDate.Date;
			this.ItemsUsed = 0;
			this.MachineUniqueIdentifier = machineId;
		}

		public override string ToString()
		{
			// The date is written with current-culture formatting, which matches the
			// current-culture DateTime.TryParse in the text constructor.
			return $"{AvailableItemsPerDay},{ItemsUsed},{Today},{MachineUniqueIdentifier}";
		}
	}
}
