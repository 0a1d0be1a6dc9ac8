@echo off
rem Registers the service exe that stands beside this script to start automatically, and starts it.
sc create NortaRenPrinterServise binPath= "%~dp0NortaRenPrinterServise.exe" start= auto
sc start NortaRenPrinterServise
