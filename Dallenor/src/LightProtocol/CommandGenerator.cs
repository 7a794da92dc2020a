/*
 * Builds ordered command lists for a sensor, either for Bluetooth (BLECommand) or for flashing
 * light (VLPCommand). Every builder shares the same steps. It asks a factory for the action or
 * profile commands, then puts a PIN command in front through addPinCommand. VLP lists also get a
 * sync command placed ahead of everything else. generateCommands turns a Profile into commands
 * through the generic ICommandFactory, so one mapping serves both transports and only the factory
 * differs.
 */
using System.Collections.Generic;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;

namespace Dallenor.LightProtocol{
    public static class CommandGenerator{

        public static BLECommand GenerateBLEUnlockCommand (string pinCode){
            return new BLECommandFactory().CreateUnlockCommand(pinCode);
        }

        /// <summary>
        /// The result is [unlock, curtsy] when a PIN is given and [curtsy] when pinCode is null.
        /// </summary>
        public static List<BLECommand> CreateIdentificationModeToggleCommand(string pinCode) {
            var factory = new BLECommandFactory();
            var result = new List<BLECommand>();
            result.Add(factory.CreateCurtsyCommand());
            addPinCommand(factory, result, pinCode);
            return result;
        }

		public static List<BLECommand> GenerateBLEFactoryResetCommands(string pinCode) {
            var factory = new BLECommandFactory();
            var result = new List<BLECommand>();
			result.Add(factory.CreateFactoryResetCommand());
			addPinCommand(factory, result, pinCode);
            return result;
		}

        public static List<BLECommand> GenerateBLEChangeNameCommand(string name, string pinCode) {
            var factory = new BLECommandFactory();
            var result = new List<BLECommand>();
            result.Add(factory.CreateChangeDeviceName(name));
            addPinCommand(factory, result, pinCode);
            return result;
        }

		/// <summary>
		/// With PIN "1234" the final order is [sync, unlock, curtsy], because each later insert
		/// goes to index 0 and pushes the earlier ones back.
		/// </summary>
		public static List<VLPCommand> GenerateVLPCurtsyCommand(string pinCode){
            var factory = new VLPCommandFactory();
            var result = new List<VLPCommand>();
            result.Add(factory.CreateCurtsyCommand());

            addPinCommand(factory, result, pinCode);
            addVLPSyncCommand(result);

            return result;
        }	

		public static List<VLPCommand> GenerateVLPFactoryReset(string pinCode) {
			var factory = new VLPCommandFactory();
            var result = new List<VLPCommand>();
			result.Add(factory.CreateFactoryResetCommand());

            addPinCommand(factory, result, pinCode);
            addVLPSyncCommand(result);
            
            return result;
		}

        /// <summary>
        /// With one generated command, that command goes into the list as is. With two or more,
        /// they are wrapped in one VLPMessageGroupCommand. For example, TrimHigh plus
        /// TestMode.Enable with a PIN gives [sync, unlock, group(maxDim, testEnable)]. With no
        /// generated commands and a PIN, the result is [sync, lock].
        /// </summary>
        public static List<VLPCommand> GenerateVLPCommands(Profile profile) {
            var result = new List<VLPCommand>();
            var factory = new VLPCommandFactory();
            var commands = generateCommands(profile, factory);

            // A Count of 0 matches neither branch, so nothing but the PIN and sync commands is
            // sent.
            if (commands.Count == 1) {
                result.Add(commands[0]);
            }
            else if (commands.Count > 0) {
                var messageGroup = new VLPMessageGroupCommand();

                foreach (var cmd in commands) {
                    messageGroup.AddCommandToGroup(cmd);
                }

                result.Add(messageGroup);
            }

            addPinCommand(factory, result, profile.Pin);
           addVLPSyncCommand(result);

            return result;
        }

        /// <summary>
        /// BLE commands are returned as a flat list with no grouping and no sync command. The PIN
        /// command still goes first.
        /// </summary>
        public static List<BLECommand> GenerateBLECommands(Profile profile) {
            var factory = new BLECommandFactory();
            var commands = generateCommands(profile, new BLECommandFactory());
            addPinCommand(factory, commands, profile.Pin);
            return commands;
        }

        /// <summary>
        /// A null pinCode adds nothing. An empty command list gets a lock command and a non-empty
        /// one gets an unlock command, always at index 0. The string is handed to the factory
        /// untouched; the VLP factory parses it with short.Parse, so a non-numeric PIN throws
        /// there.
        /// </summary>
        static void addPinCommand<T>(ICommandFactory<T> factory, List<T> cmds, string pinCode) {
            if (pinCode != null) { 
                if (cmds.Count == 0) {
                    cmds.Insert(0, factory.CreateLockCommand(pinCode));
                }
                else {
                    cmds.Insert(0, factory.CreateUnlockCommand(pinCode));
                }
            }
        }

        /// <summary>
        /// Must run after addPinCommand so that sync ends up at the very front.
        /// </summary>
        static void addVLPSyncCommand(List<VLPCommand> cmds) {
             cmds.Insert(0, new VLPSyncCommand());
        }

		/// <summary>
		/// Commands are appended in a fixed order: trims, test mode, occupancy delay, dim-to-off
		/// delay, photocell mode, manual set points, on mode, and last the automatic-calibration
		/// start. Each property that is null is skipped.
		/// </summary>
		static List<T> generateCommands<T> (Profile profile, ICommandFactory<T> factory) {
			var list = new List<T>();

            if (profile.TrimHigh.HasValue || profile.TrimLow.HasValue) {
                // The factory decides how the two optional trims become commands. Either value may
                // be null here, but not both.
                foreach (var command in factory.CreateMaxAndLowDimLevelCommands(
                    profile.TrimHigh.HasValue ? (int?)profile.TrimHigh.Value : null,
                    profile.TrimLow.HasValue ? (int?)profile.TrimLow.Value : null)) {
                    list.Add(command);
                }
            }

            if (profile.TestMode != null) {
                if (profile.TestMode == TestMode.Disable) {
                    list.Add(factory.CreateTestModeDisableCommand());
                }
                else if (profile.TestMode == TestMode.Enable) {
                    list.Add(factory.CreateTestModeEnableCommand());
                }
            }

            if (profile.OccupancyTimeDelay != null) {
                list.Add(factory.CreateOccupancyTimeDelayCommand(profile.OccupancyTimeDelay));
            }
			if (profile.DimToOfDelay != null) {
				list.Add(factory.CreateDimToOffDelayCommand(profile.DimToOfDelay));
			}
            if (profile.PhotoCellMode != null) {
                    list.Add(factory.CreatePhotocellModeCommand(profile.PhotoCellMode.Value));
            }

            
            // A null PhotoCellMode is not equal to Disabled, so manual set points are still sent
            // when the mode is unset.
            if (profile.PhotoCellMode != PhotoCellMode.Disabled && profile.CalibrationMode == CalibrationMode.Manual) {
                if (profile.CalibrationFc != null) {
                    // GDH sensors take the set point as a double from a fixed table. Other sensors
                    // take a float on a scaled range.
                    if (profile.Sensor.IsGDH) {
                        list.Add(factory.CreateGDHDaylightSetPoint((double)profile.CalibrationFc));
                    } else {
                        list.Add(factory.CreateWriteSetPointCommand((float)profile.CalibrationFc));
                    }
                    
                    // The darkness set point is only considered when a daylight set point
                    // (CalibrationFc) is also present.
                    if (profile.CalibrationFcDarkness != null) {
                        if (profile.Sensor.IsGDH) {
                            list.Add(factory.CreateGDHDarknessSetPoint((double)profile.CalibrationFcDarkness));
                        } else {
                            list.Add(factory.CreateDarknessSetpointCommand((float)profile.CalibrationFcDarkness));
                        }
                    }
                }
            }          

            if (profile.OnMode != null) {
                list.Add(factory.CreateSetOnModeCommand(profile.OnMode));
            }

            if (profile.CalibrationMode == CalibrationMode.Auto) {
                list.Add(factory.CreateStartAutomaticCalibrationCommand());
            }

			return list;
		}
    }
}
