#!/bin/bash
# Builds the program, then runs it under Mono as a user would, with the stand-ins of stubs/ on PATH.
cd "$(dirname "$0")/.." || exit 1
dotnet build src >/dev/null || { echo "build failed"; exit 1; }
tmp=$(mktemp -d)
dir="$tmp/take away"
export SERVICES="$tmp/services" PATH="$PWD/stubs:$PATH"
mkdir "$dir" "$SERVICES"
cp /bin/cat "$dir/Takeaway.exe"
exec 3< <(exec sleep 60)
started=$!
passed=0 failed=0

alive() { ps -o stat= -p "$1" | grep -qv Z; }
copies() { for p in /proc/[0-9]*; do [ "$(readlink "$p/exe")" = "$dir/Takeaway.exe" ] && alive "${p#/proc/}" && echo "${p#/proc/}"; done; }
# Sets up the services and one running copy, then runs the program with the given argument.
run() {
    rm -f "$SERVICES"/*
    kill $(copies) 2>/dev/null
    echo Running > "$SERVICES/TakeawaySvc"
    echo Running > "$SERVICES/Other"
    "$dir/Takeaway.exe" <&3 &
    old=$!
    disown
    started="$started $old"
    mono src/bin/Debug/net48/TakeawayRestart.exe "$1" <&3
    code=$?
    new=$(copies | grep -vx "$old")
    started="$started $new"
}
check() {
    if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAILED: $1"; fi
}

run "TakeawaySvc,Takeaway,$dir"
check restart '[ $code = 0 ] && [ ! -e "$SERVICES/TakeawaySvc" ] && grep -qx Running "$SERVICES/Other" && ! alive $old && [ -n "$new" ]'
run "TakeawaySvc,Takeaway"
check "malformed argument" '[ $code = 1 ] && grep -qx Running "$SERVICES/TakeawaySvc" && alive $old && [ -z "$new" ]'
run "Missing,Takeaway,$dir"
check "missing service" '! alive $old && [ -n "$new" ] && grep -qx Running "$SERVICES/TakeawaySvc"'

kill $started 2>/dev/null
rm -rf "$tmp"
echo "$passed passed, $failed failed"
[ $failed = 0 ]
