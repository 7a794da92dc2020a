global using Xamarin.Forms;
global using Xamarin.Forms.Xaml;
global using FFImageLoading.Forms;

global using Dallenor.Controls;
global using Dallenor.Strings;

global using System;
global using System.Linq;
global using System.Threading.Tasks;
global using System.ComponentModel;
global using System.Globalization;
global using System.Threading;
