/*
 * Sets the high and low dimming trims on the two range characteristics. It first reads the current
 * values, then orders the writes so the high trim never sits below the low trim partway through.
 * Writes are a second apart, and any failed write throws, so WriteAsync either returns true or
 * throws.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dallenor.Bluetooth;
using Dallenor.Utils;

namespace Dallenor.LightProtocol.Commands {
public class BLESetTrimCommand : BLECommand {
  private int? trimHigh;
  private int? trimLow;

  /// <summary>
  /// The override ignores the base UUID and value; it reads and writes the two range
  /// characteristics itself.
  /// </summary>
  public BLESetTrimCommand(int? trimHigh, int? trimLow) : base("trim", null) {
    this.trimHigh = trimHigh;
    this.trimLow = trimLow;
  }

  public override async Task<bool> WriteAsync(Connection connection, List<ICharacteristic> characteristics) {
    int currentTrimHigh = -1;
    int currentTrimLow = -1;
    foreach (var c in characteristics) {
      // TRIM_HIGH_CHARACTERISTIC
      if (c.Uuid == BLEProfile.CHARACTERISTIC_RANGE_MAX_UUID) {
        // Reads byte times 10, e.g. 5 → 50. An empty read gives 0, so -1 remains only when a
        // characteristic is missing from the list.
        currentTrimHigh = ProtocolValues.ConvertFromDimLevel(await c.ReadAsync());
      }
      // TRIM_LOW_CHARACTERISTIC
      else if (c.Uuid == BLEProfile.CHARACTERISTIC_DIMMING_RANGE_MIN_UUID) {
        currentTrimLow = ProtocolValues.ConvertFromDimLevel(await c.ReadAsync());
      }
    }
    if (currentTrimHigh == -1 || currentTrimLow == -1) {
      throw new System.Exception("couldn't receive trim values from sensor");
    }

    Logger.D("Current values, trimHigh: " + currentTrimHigh + ", trimLow: " + currentTrimLow);

    if (trimHigh != null && trimLow != null) {
      // For example, current 20–50 with target 60–80: the low of 60 exceeds the high of 50, so
      // high 80 goes first (20–80), then low 60. For target 10–30, low goes first (10–50), then
      // high.
      if (trimLow > currentTrimHigh) {
        // need higher value first
        throwIfNotTrue(await writeHighTrim(connection, characteristics, trimHigh));
        await waitBetweenTrimWrites();
        // then low value
        throwIfNotTrue(await writeLowTrim(connection, characteristics, trimLow));
      } else {
        // need lower value first
        throwIfNotTrue(await writeLowTrim(connection, characteristics, trimLow));
        await waitBetweenTrimWrites();
        // then high value
        throwIfNotTrue(await writeHighTrim(connection, characteristics, trimHigh));
      }
    } else if (trimHigh != null) {
      // For example, current low 20 with new high 10: low is written as 10 first, then high as 10.
      if (trimHigh < currentTrimLow) {
        // set trim_low value to lowest posible value, in order to avoid overlapping
        throwIfNotTrue(await writeLowTrim(connection, characteristics, trimHigh));
        await waitBetweenTrimWrites();
      }
      throwIfNotTrue(await writeHighTrim(connection, characteristics, trimHigh));
    } else if (trimLow != null) {
      // For example, current high 50 with new low 70: high is written as 70 first, then low as 70.
      if (trimLow > currentTrimHigh) {
        // set trim_high value to highest posible value, in order to avoid overlapping
        throwIfNotTrue(await writeHighTrim(connection, characteristics, trimLow));
        await waitBetweenTrimWrites();
      }
      throwIfNotTrue(await writeLowTrim(connection, characteristics, trimLow));
    }
    return true;
  }

  void throwIfNotTrue(bool value) {
    if (!value) {
      throw new System.Exception("Writing to characteristic fail");
    }
  }
  
  Task<bool> writeHighTrim(Connection connection, List<ICharacteristic> characteristics, int? value) {
    Logger.D("Write high trim: " + value.Value);
    // ConvertToDimLevel divides by 10 with integer division, so 75 is written as 7 and reads back
    // as 70. value.Value throws if value is null, but callers only pass non-null trims.
    return writeCharacteristicAsync(connection, characteristics, BLEProfile.CHARACTERISTIC_RANGE_MAX_UUID, new[] { ProtocolValues.ConvertToDimLevel(value.Value) });
  }

  Task<bool> writeLowTrim(Connection connection, List<ICharacteristic> characteristics, int? value) {
    Logger.D("Write low trim: " + value.Value);
    return writeCharacteristicAsync(connection, characteristics, BLEProfile.CHARACTERISTIC_DIMMING_RANGE_MIN_UUID, new[] { ProtocolValues.ConvertToDimLevel(value.Value) });
  }

  async Task waitBetweenTrimWrites() {
    await Task.Delay(1000);
  }
}
}
