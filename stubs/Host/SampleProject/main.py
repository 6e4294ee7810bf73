print("report runner: runs on the desktop only")
