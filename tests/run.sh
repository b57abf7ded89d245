#!/bin/bash
# Builds the launcher, then starts it under Mono in Xvfb, as a user does, on scripts written beside it.
[ "$DISPLAY" ] || exec xvfb-run -a bash "$0"
cd "$(dirname "$0")/.." && dotnet build src -nologo -v q || exit 1
dir=$PWD/src/bin/Debug/net48/ pass=0 fail=0
# name; 1 when "Startup failed" must come, else 0; the script, none when empty; a check after
run() {
  rm -f "$dir"Studio_WPF_CN.ps1 "$dir"out; [ "$3" ] && echo "$3" > "$dir"Studio_WPF_CN.ps1
  timeout 60 mono "$dir"WpfLauncher.exe & pid=$! window=0
  while kill -0 $pid 2>/dev/null; do
    xdotool search --name '^Startup failed$' windowkill 2>/dev/null && window=1; sleep 0.5
  done
  if [ $window = $2 ] && eval "$4"; then pass=$((pass+1)); else fail=$((fail+1)); echo "FAIL: $1"; fi
}
run 'no script' 1
run 'root, folder, Chinese' 0 '"$env:SUNO_APP_ROOT|$PWD|中文" | Set-Content out' '[ "$(cat "$dir"out)" = "$dir|${dir%/}|中文" ]'
run 'recorded error' 1 'New-Item out >$null; Write-Error "first problem"' '[ -e "$dir"out ]'
run 'terminating error' 1 'New-Item out >$null; throw "fatal thing"' '[ -e "$dir"out ]'
echo "$pass passed, $fail failed"; [ $fail = 0 ]
